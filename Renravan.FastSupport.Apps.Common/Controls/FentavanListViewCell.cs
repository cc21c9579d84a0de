/*
 * An empty ViewCell subclass that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace Renravan.FastSupport.Apps.Common.Controls
{
	public class FentavanListViewCell : ViewCell
	{
		public FentavanListViewCell()
		{
		}
	}
}
