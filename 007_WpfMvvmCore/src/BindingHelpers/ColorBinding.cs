/*
 * Holds red, green, blue and alpha as plain public int fields with no range checks.
 */
namespace WpfMvvmCore.BindingHelpers
{
	public class ColorBinding
	{
		public int Red;
		public int Green;
		public int Blue;
		public int Alpha;
	}
}
