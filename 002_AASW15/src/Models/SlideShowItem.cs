/*
 * Holds one slide's image and whether it is last; the last slide uses "Fill", every other slide
 * "AspectFit".
 */
namespace AASW15.Models
{

    public class SlideShowItem
    {
        public string Image { get; set; }
        public bool Last { get; set; }
        public string Aspect => (!Last) ? "AspectFit" : "Fill";

        public SlideShowItem(string img, bool last = false)
        {
            Image = img;
            Last = last;
        }
    }
}
