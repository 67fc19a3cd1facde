namespace Beldera.Money
{
	internal static class Placeholder
	{
	}
}
