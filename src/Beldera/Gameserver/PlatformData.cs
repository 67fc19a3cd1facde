/*
 * Base for a user's identity on one platform: platform, id and access token.
 */
namespace Beldera.Gameserver
{
  public abstract class PlatformData
  {
    public Platform platform;
    public string   id;

    public abstract string accessToken { get; }
  }
}
