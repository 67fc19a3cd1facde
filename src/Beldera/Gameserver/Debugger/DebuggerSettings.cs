/*
 * Settings asset giving the debug server base address that every Debugger request starts from.
 */
namespace Beldera.Gameserver.Debugger
{

	public class DebuggerSettings : SingletonScriptable<DebuggerSettings>
	{
		public string serverAddress;
	}
}
