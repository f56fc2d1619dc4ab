/*
 * Describes one entry of the main master page menu: its order, title, description, optional shell
 * route, icon and command.
 */
using System.Windows.Input;

namespace AASW15.Models
{
    public class MainMasterPageMenuItem
    {
        public int Order { get; }
        public string Title { get; set; }
        public string Description { get; }
        public string ShellRoute { get; }
        public string Icon { get; }
        public ICommand Command { get; }


        /// <summary>
        /// Leaves every member at its default.
        /// </summary>
        public MainMasterPageMenuItem()
        {
        }

        public MainMasterPageMenuItem(int order, string title, string description)
        {
            Order = order;
            Title = title;
            Description = description;
        }
        public MainMasterPageMenuItem(int order, string title, string route, string description)
        {
            Order = order;
            Title = title;
            ShellRoute = route;
            Description = description;
        }
        /// <summary>
        /// Delegates to the route constructor with an empty description, then sets the icon and the
        /// command.
        /// </summary>
        public MainMasterPageMenuItem(int order, string title, string route, ICommand command, string icon) : this(order, title, route, "")
        {
            Icon = icon;
            Command = command;
        }
    }
}
