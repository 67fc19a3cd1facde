/*
 * Holds a fixed table of named tricks with score bonuses and display names, and looks one up by
 * its internal name.
 */
using UnityEngine;

public static class Tricks
{
    /// <summary>
    /// Linear search that returns the first entry whose name equals the given one, with
    /// case-sensitive matching. An unknown name logs a warning and returns a placeholder with bonus
    /// 0 instead of failing.
    /// </summary>
    public static Trick getTrick(string name)
    {
        foreach (var trick in tricks)
        {
            if (name.Equals(trick.name))
            {
                return trick;
            }
        }

        Debug.LogWarning("trick doesn't exist");
        return new Trick(0, string.Empty, string.Empty);
    }

    /// <summary>
    /// Order matters only for lookup: getTrick stops at the first match.
    /// </summary>
    public static Trick[] tricks =
    {
        new Trick(200, "frontflip", "FRONTFLIP"),
        new Trick(200, "sideflip", "SIDEFLIP"),
        new Trick(200, "webster", "WEBSTER"),
        new Trick(200, "frontflip", "FRONTFLIP"),
        new Trick(200, "speedvault", "SPEED VAULT"),
        new Trick(200, "divekong", "DIVE KONG"),
        new Trick(200, "doublekong", "DOUBLE KONG")
    };
}

public struct Trick
{
    public int bonus;
    public string name;
    public string showname;

    public Trick(int _bonus, string _name, string _showname)
    {
        this.bonus = _bonus;
        this.name = _name;
        this.showname = _showname;
    }
}
