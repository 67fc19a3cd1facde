/*
 * Callback signature that receives a product id string and a purchased flag.
 */
namespace Beldera.InApp
{
	public delegate void NonConsumableStatusChanged(string productId, bool purchased);
}
