// Stand-in for the eSellerate licence server's component (eSellerate.Integrated.Interop), which cannot
// be had here. A licence server stand-in always refuses: every serial number is invalid (-1).
namespace eSellerate.Integrated.Interop
{
	public class eSellerClass
	{
		/// <summary>
		/// Always -1: the serial number is not valid.
		/// </summary>
		public int ValidateSerialNumber(string SerialNumber, string Name, string Extra, string PublisherID)
		{
			return -1;
		}
	}
}
