/*
 * Lets an object be set up from any number of untyped arguments passed through params.
 */
using UnityEngine;

namespace ElneRo
{
    public interface IInitial
    {
        void Initial(params object[] data);
    }
}
