/*
 * Serializable AND/OR choice for combining conditions.
 */
using System;

namespace FullInspector
{
    [Serializable]
    public enum fiLogicalOperator
    {
        AND,
        OR
    }
}
