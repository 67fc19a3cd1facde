/*
 * Declares an empty class Menu with no members.
 */
namespace Beldera.Gameserver {

public class Menu {
	
}
}
