// Stand-in for Unity's Transform: a parent chain of positions (no rotation or scale maths); not Unity's code.
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;

        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        // Stored as given, like localRotation (the same value).
        public Quaternion rotation {
            get { return localRotation; }
            set { localRotation = value; }
        }

        // World position = the parent's world position + the local position.
        public Vector3 position {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        // Setting the parent keeps the world position.
        public Transform parent {
            get { return _parent; }
            set {
                Vector3 world = position;
                if (_parent != null) {
                    _parent.children.Remove(this);
                }
                _parent = value;
                if (value != null) {
                    value.children.Add(this);
                }
                position = world;
            }
        }

        // This transform and all below it, depth first.
        internal List<Transform> Tree() {
            List<Transform> all = new List<Transform> { this };
            for (int i = 0; i < all.Count; i++) {
                all.InsertRange(i + 1, all[i].children);
            }
            return all;
        }
    }
}
