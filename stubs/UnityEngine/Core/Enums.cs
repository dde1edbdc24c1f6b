// Stand-in for UnityEngine (Unity 4 engine): enums and attributes the scripts name.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only the one-type constructor exists in this stub; Unity's RequireComponent also takes two
    /// or three types.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum SystemLanguage { English = 10, French = 14, German = 15 }
    public enum Space { World, Self }
    public enum TouchPhase { Began, Moved, Ended, Canceled }
    public enum KeyCode { Escape = 27, Mouse0 = 323 }
    public enum AndroidActivityIndicatorStyle { Small = 2 }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed partial class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed partial class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed partial class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ExecuteInEditMode : Attribute { }

    public partial struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table, where Unity reads them from the project's tag
        /// and layer settings.
        /// </summary>
        static readonly string[] s_names = new string[32];
        int m_mask;

        static LayerMask()
        {
            s_names[0] = "Default"; s_names[1] = "TransparentFX"; s_names[2] = "Ignore Raycast"; s_names[4] = "Water"; s_names[5] = "UI";
            s_names[8] = "2dPOPUP"; s_names[9] = "Unit"; s_names[10] = "Nothing"; s_names[11] = "Stage";
        }

        public int value { get => m_mask; set => m_mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_mask = mask };
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(s_names, layerName);
    }
}
