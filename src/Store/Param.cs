/*
 * Simple value pairing a ParamType with a parameter name.
 */
using UnityEngine;

namespace Store
{
    public struct Param
    {
        public ParamType type;
        public string name;

        public Param(ParamType type, string name)
        {
            this.type = type;
            this.name = name;
        }
    }
}
