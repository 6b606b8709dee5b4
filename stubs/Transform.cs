// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform. Kept simple on purpose:
// world position = parent world position + local position (parent rotation and scale are ignored),
// and rotation is an angle about z only (world angle = parent world angle + local angle).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        Vector3 _localPosition;
        internal float _localAngle; // degrees about z

        internal Transform() { }

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }

        public Vector3 position
        {
            get
            {
                if (_parent == null) return _localPosition;
                var p = _parent.position;
                return new Vector3(p.x + _localPosition.x, p.y + _localPosition.y, p.z + _localPosition.z);
            }
            set
            {
                if (_parent == null) { _localPosition = value; return; }
                var p = _parent.position;
                _localPosition = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z);
            }
        }

        internal float worldAngle
        {
            get => _parent == null ? _localAngle : _parent.worldAngle + _localAngle;
            set => _localAngle = _parent == null ? value : value - _parent.worldAngle;
        }

        public Quaternion rotation
        {
            get => Quaternion.Euler(0f, 0f, worldAngle);
            set => worldAngle = value.ZAngle();
        }

        // Only z is used; reads give z in [0, 360).
        public Vector3 eulerAngles
        {
            get
            {
                float z = worldAngle % 360f;
                if (z < 0f) z += 360f;
                return new Vector3(0f, 0f, z);
            }
            set => worldAngle = value.z;
        }

        public Vector3 up
        {
            get
            {
                double r = worldAngle * Math.PI / 180.0;
                return new Vector3((float)-Math.Sin(r), (float)Math.Cos(r), 0f);
            }
        }

        public Transform parent { get => _parent; set => SetParent(value); }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            for (var p = parent; p != null; p = p._parent)
                if (p == (object)this)
                {
                    Debug.LogError("SetParent: '" + name + "' cannot become a child of itself or of its own child");
                    return;
                }
            var worldPos = position;
            var angle = worldAngle;
            SetParentRaw(parent);
            if (worldPositionStays)
            {
                position = worldPos;
                worldAngle = angle;
            }
            Engine.RefreshTree(gameObject);
        }

        internal void SetParentRaw(Transform parent)
        {
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
        }

        public int childCount => _children.Count;

        public Transform GetChild(int index)
        {
            // Unity throws a UnityException with this message, but this stub throws an
            // InvalidOperationException, so code that catches UnityException will not catch this
            // one.
            if (index < 0 || index >= _children.Count)
                throw new InvalidOperationException("Transform child out of bounds");
            return _children[index];
        }

        // Used when a GameObject's Transform is replaced by a RectTransform.
        internal void TakeOver(Transform old)
        {
            _localPosition = old._localPosition;
            _localAngle = old._localAngle;
            _parent = old._parent;
            if (_parent != null) _parent._children[_parent._children.IndexOf(old)] = this;
            foreach (var c in old._children) { c._parent = this; _children.Add(c); }
            old._children.Clear();
            old._parent = null;
        }
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        // No layout is computed: the anchored position is the local position's x and y.
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        internal void CopyLayoutFrom(RectTransform src)
        {
            anchorMin = src.anchorMin;
            anchorMax = src.anchorMax;
            pivot = src.pivot;
            sizeDelta = src.sizeDelta;
        }
    }
}
