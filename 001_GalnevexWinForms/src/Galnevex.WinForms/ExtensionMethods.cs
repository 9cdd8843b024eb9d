/*
 * Sets a DataGridView's protected DoubleBuffered property through reflection, since Control
 * exposes it only to subclasses.
 */
using System.Windows.Forms;

namespace Galnevex.WinForms
{
	public static class ExtensionMethods
	{
		public static void DoubleBuffered(this DataGridView dgv, bool setting)
		{
			dgv.GetType().GetProperty("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(dgv, setting, null);
		}
	}
}
