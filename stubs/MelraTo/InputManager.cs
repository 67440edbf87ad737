// Stand-in for the third-person controller asset's InputManager: the move input the abilities read. The
// game builds it in its KeyHandler each frame (the raw move, zero while the player's movement is locked,
// and that move turned relative to the camera), and the controller takes it from there: this reads the
// KeyHandler's public Move and RelativeInput fields, and gives zero when the scene has no KeyHandler.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MelraTo.ThirdPersonSystem
{
    public class InputManager
    {
        static FieldInfo instanceField, moveField, relativeField;
        static int lastSearch = -1;

        /// <summary>The move input turned relative to the camera, on the ground plane.</summary>
        public Vector3 RelativeInput => Find() ? Read(relativeField) : Vector3.zero;

        /// <summary>The raw move input (x right, y forward).</summary>
        public Vector2 Move => Find() ? Read(moveField) : Vector3.zero;

        static Vector3 Read(FieldInfo field)
        {
            var source = instanceField.GetValue(null);
            if (field == null || source == null || (source is Object o && o == null)) return Vector3.zero;
            return field.GetValue(source) is Vector3 v ? v : Vector3.zero;
        }

        /// <summary>Finds the game's KeyHandler class: once, and while it is missing at most once a frame.</summary>
        static bool Find()
        {
            if (instanceField != null) return true;
            if (lastSearch == Time.frameCount) return false;
            lastSearch = Time.frameCount;
            var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Game")
                .Select(a => a.GetType("KeyHandler")).FirstOrDefault(t => t != null);
            if (type == null) return false;
            moveField = type.GetField("Move", BindingFlags.Public | BindingFlags.Instance);
            relativeField = type.GetField("RelativeInput", BindingFlags.Public | BindingFlags.Instance);
            instanceField = type.GetField("instance", BindingFlags.Public | BindingFlags.Static);
            return instanceField != null;
        }
    }
}
