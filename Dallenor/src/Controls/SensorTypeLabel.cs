/*
 * A Label subtype with an empty constructor and no behaviour of its own.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
	public class SensorTypeLabel : Label
	{
		public SensorTypeLabel() 
		{
			
		}
	}
}
