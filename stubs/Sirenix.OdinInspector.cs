// Stand-in for Odin Inspector (Sirenix.OdinInspector), a paid Unity asset that is not here: the base
// class of PortraitAPI's editor ScriptableObjects.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedScriptableObject : ScriptableObject
    {
    }
}
