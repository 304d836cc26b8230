// Stand-in for the CnControls virtual joystick and button plug-in (not the plug-in itself): the
// joystick's axes "Horizontal" and "Vertical" and the button's "Fire3" are registered while enabled, and
// CnInputManager reads the registered ones. The host sets their values.
using System.Collections.Generic;
using UnityEngine;

namespace CnControls
{
    public class VirtualAxis
    {
        public string Name;
        public float Value;

        public VirtualAxis(string name) { Name = name; }
    }

    public class VirtualButton
    {
        public string Name;
        public bool IsPressed;

        public VirtualButton(string name) { Name = name; }
    }

    public static class CnInputManager
    {
        static readonly List<VirtualAxis> axes = new List<VirtualAxis>();
        static readonly List<VirtualButton> buttons = new List<VirtualButton>();

        public static void RegisterVirtualAxis(VirtualAxis axis) { axes.Add(axis); }
        public static void UnregisterVirtualAxis(VirtualAxis axis) { axes.Remove(axis); }
        public static void RegisterVirtualButton(VirtualButton button) { buttons.Add(button); }
        public static void UnregisterVirtualButton(VirtualButton button) { buttons.Remove(button); }

        public static float GetAxisRaw(string axisName)
        {
            VirtualAxis axis = axes.FindLast(a => a.Name == axisName);
            return axis == null ? 0f : axis.Value;
        }

        public static bool GetButton(string buttonName) { return buttons.Exists(b => b.Name == buttonName && b.IsPressed); }
    }

    public class SimpleJoystick : MonoBehaviour
    {
        public string HorizontalAxisName = "Horizontal", VerticalAxisName = "Vertical";
        public bool SnapsToFinger;
        public VirtualAxis HorizintalAxis, VerticalAxis;

        void OnEnable()
        {
            HorizintalAxis = HorizintalAxis ?? new VirtualAxis(HorizontalAxisName);
            VerticalAxis = VerticalAxis ?? new VirtualAxis(VerticalAxisName);
            CnInputManager.RegisterVirtualAxis(HorizintalAxis);
            CnInputManager.RegisterVirtualAxis(VerticalAxis);
        }

        void OnDisable()
        {
            CnInputManager.UnregisterVirtualAxis(HorizintalAxis);
            CnInputManager.UnregisterVirtualAxis(VerticalAxis);
        }

        /// <summary>The stick back to the centre of its base: no input.</summary>
        public void resetBase()
        {
            HorizintalAxis.Value = 0f;
            VerticalAxis.Value = 0f;
        }
    }

    public class SimpleButton : MonoBehaviour
    {
        public string ButtonName = "Fire3";
        public VirtualButton _virtualButton;

        void OnEnable()
        {
            _virtualButton = _virtualButton ?? new VirtualButton(ButtonName);
            CnInputManager.RegisterVirtualButton(_virtualButton);
        }

        void OnDisable() { CnInputManager.UnregisterVirtualButton(_virtualButton); }
    }
}
