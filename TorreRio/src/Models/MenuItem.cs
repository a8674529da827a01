using Xamarin.Forms;

namespace TorreRio.Models
{
    public class MenuItem<TItemType>
    {
        public TItemType Id { get; set; }
        public string Title { get; set; }
        public string ImgName { get; set; }

        /// <summary>
        /// Android takes drawables by name alone; the other platforms need the file name.
        /// </summary>
        public string GetImageName(string platform)
        {
            return platform == Device.Android ? ImgName : $"{ImgName}.png";
        }
    }
}
