/*
 * Reports a fixed platform: desktop is always true, web is always false, and mobile is derived as
 * the opposite of desktop.
 */
namespace Galnevex.Library.Data
{
    public class Device
    {
        public static bool IsDesktop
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
                return !IsDesktop;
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
