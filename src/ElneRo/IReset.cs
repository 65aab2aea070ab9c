/*
 * Declares one parameterless Reset call for the types that implement it.
 */
using UnityEngine;

namespace ElneRo
{
    public interface IReset
    {
        void Reset();
    }
}
