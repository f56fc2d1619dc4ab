/*
 * Provides a menu of nine fixed items, each with a number, a title, a null third argument and an
 * image path in component resource form. No item is selected at start, so MenuSelected stays null
 * until it is set, and its setter only stores the value.
 */
using AASW15.Models;
using MITEVEX.Lang.Core;
using System.Collections.ObjectModel;
namespace AASW17.DesignData
{
    public class LeftMenuViewModelDD
    {
        private MainMasterPageMenuItem _MenuSelected;
        public LeftMenuViewModelDD()
        {
            this.MenuItems = new ObservableCollection<MainMasterPageMenuItem>();
            // The first argument runs from 1 to 8 in insertion order, and the last two entries
            // both use 8.
            this.MenuItems.Add(new MainMasterPageMenuItem(1, "Home", null, "/AASW17;component/Assets/home90.png"));
            this.MenuItems.Add(new MainMasterPageMenuItem(2, "Archivio", null, "/AASW17;component/Assets/icona_archivio.png"));
            this.MenuItems.Add(new MainMasterPageMenuItem(3, "Notifiche", null, "/AASW17;component/Assets/icona_notifiche.png"));
            this.MenuItems.Add(new MainMasterPageMenuItem(4, "Support", null, "/AASW17;component/Assets/icona_supporto.png"));
            this.MenuItems.Add(new MainMasterPageMenuItem(5, "Find us", null, "/AASW17;component/Assets/icona_find_us.png"));
            this.MenuItems.Add(new MainMasterPageMenuItem(6, "FAQ", null, "/AASW17;component/Assets/icona_faq.png"));
            this.MenuItems.Add(new MainMasterPageMenuItem(7, "Tutorial", null, "/AASW17;component/Assets/icona_tutorial.png"));
            this.MenuItems.Add(new MainMasterPageMenuItem(8, "Settings", null, "/AASW17;component/Assets/gear-128.png"));
            this.MenuItems.Add(new MainMasterPageMenuItem(8, "About", null, "/AASW17;component/Assets/info96.png"));
        }
        public ObservableCollection<MainMasterPageMenuItem> MenuItems { get; set; }
        public MainMasterPageMenuItem MenuSelected { get=>_MenuSelected; set { _MenuSelected = value; } }
    }
}
