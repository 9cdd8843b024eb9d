namespace Galnevex.Library.Data
{
    public class Device
    {
        public static bool IsDestkop
        {
            get
            {
                return true;
            }
        }

        public static bool IsMobile
        {
            get
            {
                return !IsDestkop;
            }
        }

        public static bool IsWeb
        {
            get
            {
                return false;
            }
        }
    }
}
