// A plain stand-in for Unity's engine API, written for these scripts: Transform, a pose under a
// parent. Not Unity's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        // Setting the parent keeps the world pose.
        public Transform parent
        {
            get { return parentTransform; }
            // Only world position and rotation are restored here; localScale stays as it was,
            // unlike Unity, whose parent setter also adjusts local scale to keep the world scale.
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        /// <summary>
        /// Private in this stub, whereas Unity exposes lossyScale publicly.
        /// </summary>
        private Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null) return localPosition;
                return parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition);
            }
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                Vector3 s = parentTransform.lossyScale;
                Vector3 v = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        public void Translate(Vector3 translation) { position += TransformDirection(translation); }
        public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public Transform GetChild(int index) { return children[index]; }
        public Transform FindChild(string name) { return children.FirstOrDefault(c => c.name == name); }
    }
}
