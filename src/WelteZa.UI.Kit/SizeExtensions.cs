using System.Windows;

namespace WelteZa.UI.Kit
{
    public static class SizeExtensions
    {
        /// <summary>
        /// The rectangle of the size at the origin.
        /// </summary>
        public static Rect ToRect(this Size size) => new(size);
    }
}
