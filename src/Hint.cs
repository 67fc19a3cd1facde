/*
 * Data record for one hint: the text that HintBulb translates and shows.
 */
using Beldera.JSONBase;
using UnityEngine;

public class Hint : Storable
{
    public string text;
}
