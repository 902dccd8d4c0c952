/*
 * Declares an internal class with nothing but an empty public constructor.
 */
namespace BrariTro.Model
{
	class TrashProxyType {
		public TrashProxyType() {

		}
	}
}
