/*
 * Empty named subclasses of List and Dictionary that add no members. Each concrete one fixes its
 * generic arguments under a short name, while PList and PDict leave theirs open.
 */
namespace P
{
    using System;
    using System.Collections.Generic;

    public class PList<T> : List<T>
    {
    }

    public class PDict<T, TV> : Dictionary<T, TV>
    {
    }

    public class ListInt : List<Int32>
    {
    }

    public class ListFloat : List<Single>
    {
    }

    public class ListString : List<String>
    {
    }

    public class ListBool : List<Boolean>
    {
    }

    #region Dictionaries

    public class DictII : Dictionary<Int32, Int32>
    {
    }

    public class DictIS : Dictionary<Int32, String>
    {
    }

    public class DictIB : Dictionary<Int32, Boolean>
    {
    }

    public class DictIF : Dictionary<Int32, Single>
    {
    }

    public class DictSS : Dictionary<String, String>
    {
    }

    public class DictSI : Dictionary<String, Int32>
    {
    }

    public class DictSB : Dictionary<String, Boolean>
    {
    }

    public class DictSF : Dictionary<String, Single>
    {
    }

    #endregion
}
