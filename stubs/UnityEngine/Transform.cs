// Stand-in for the Unity engine: Transform hierarchy and RectTransform layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's transform hierarchy and works out world values from the parent chain on
    /// each read. lossyScale and child enumeration differ from Unity, as noted at those members.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionValue;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;

        public Vector3 localPosition
        {
            get => GetLocalPosition();
            set => SetLocalPosition(value);
        }

        internal virtual Vector3 GetLocalPosition() => localPositionValue;
        internal virtual void SetLocalPosition(Vector3 value) => localPositionValue = value;

        public Quaternion localRotation
        {
            get => localRotationValue;
            set => localRotationValue = Quaternion.Normalize(value);
        }

        public Vector3 localScale
        {
            get => GetLocalScale();
            set => localScaleValue = value;
        }

        internal virtual Vector3 GetLocalScale() => localScaleValue;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        /// <summary>
        /// Scales are multiplied axis by axis and rotation is ignored. Under a rotated parent with
        /// uneven scale this can differ from Unity, which derives lossyScale from the world matrix.
        /// </summary>
        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return children[index];
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTransform))
            {
                return;
            }
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError($"Cannot make '{name}' a child of its own descendant '{p.name}'.");
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
                foreach (GameObject member in Engine.DepthFirst(go))
                {
                    member.isAsset = p.go.isAsset;
                    member.dontDestroyOnLoad = p.go.dontDestroyOnLoad;
                    member.sceneHandle = p.go.sceneHandle;
                }
            }
            if (worldPositionStays)
            {
                rotation = worldRotation;
                localScale = p == null ? worldScale : DivideScale(worldScale, p.lossyScale);
                position = worldPosition;
            }
            Engine.RefreshActivation(go);
        }

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            rotation = newRotation;
            position = newPosition;
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.go.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentTransform)
            {
                if (ReferenceEquals(t, p))
                {
                    return true;
                }
            }
            return false;
        }

        public void DetachChildren()
        {
            foreach (Transform child in children.ToArray())
            {
                child.SetParent(null, true);
            }
        }

        public int GetSiblingIndex()
        {
            if (parentTransform != null)
            {
                return parentTransform.children.IndexOf(this);
            }
            return Engine.SceneRoots().IndexOf(go);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform != null)
            {
                List<Transform> siblings = parentTransform.children;
                siblings.Remove(this);
                siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
                return;
            }
            List<GameObject> roots = Engine.SceneRoots();
            roots.Remove(go);
            index = Mathf.Clamp(index, 0, roots.Count);
            Engine.GameObjects.Remove(go);
            int insertAt = index < roots.Count ? Engine.GameObjects.IndexOf(roots[index]) : Engine.GameObjects.Count;
            Engine.GameObjects.Insert(insertAt, go);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localRotation * Vector3.Scale(localScale, point) + localPosition;
            return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
        }

        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            return DivideScale(Quaternion.Inverse(localRotation) * (inParent - localPosition), localScale);
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public Vector3 TransformVector(Vector3 vector)
        {
            Vector3 inParent = localRotation * Vector3.Scale(localScale, vector);
            return parentTransform == null ? inParent : parentTransform.TransformVector(inParent);
        }

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            Vector3 inParent = parentTransform == null ? vector : parentTransform.InverseTransformVector(vector);
            return DivideScale(Quaternion.Inverse(localRotation) * inParent, localScale);
        }

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion delta = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = localRotation * delta;
            }
            else
            {
                rotation = delta * rotation;
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            Vector3 worldAxis = relativeTo == Space.Self ? TransformDirection(axis) : axis;
            rotation = Quaternion.AngleAxis(angle, worldAxis) * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 1E-10f)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        /// <summary>
        /// Iterates a copy of the children taken when enumeration starts, so reparenting children
        /// inside the loop still visits every original child once. Unity's enumerator reads
        /// children by index as it goes.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            Transform other = (Transform)source;
            localPositionValue = other.localPositionValue;
            localRotationValue = other.localRotationValue;
            localScaleValue = other.localScaleValue;
        }

        internal static Vector3 DivideScale(Vector3 v, Vector3 scale)
        {
            return new Vector3(scale.x != 0f ? v.x / scale.x : 0f, scale.y != 0f ? v.y / scale.y : 0f, scale.z != 0f ? v.z / scale.z : 0f);
        }
    }

    // Stores anchoredPosition (not localPosition), so children follow their anchors when a parent resizes.
    // A root RectTransform with a screen-space Canvas covers the screen: its size is Screen size over the
    // canvas scale factor, its position the screen centre, so UI world positions are screen pixels.
    public sealed class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private Vector2 _anchoredPosition;
        internal Canvas drivingCanvas;

        internal bool IsScreenRoot => parentTransform == null && Object.IsAlive(drivingCanvas) && drivingCanvas.renderMode != RenderMode.WorldSpace;

        public Vector2 anchorMin
        {
            get => _anchorMin;
            set => _anchorMin = value;
        }

        public Vector2 anchorMax
        {
            get => _anchorMax;
            set => _anchorMax = value;
        }

        public Vector2 pivot
        {
            get => _pivot;
            set => _pivot = value;
        }

        public Vector2 sizeDelta
        {
            get => IsScreenRoot ? ScreenSize() : _sizeDelta;
            set => _sizeDelta = value;
        }

        public Vector2 anchoredPosition
        {
            get => _anchoredPosition;
            set => _anchoredPosition = value;
        }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(_anchoredPosition.x, _anchoredPosition.y, localPositionValue.z);
            set
            {
                _anchoredPosition = value;
                localPositionValue.z = value.z;
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                Vector2 offset = value - offsetMin;
                _sizeDelta -= offset;
                _anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                _sizeDelta += offset;
                _anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = IsScreenRoot ? ScreenSize() : Vector2.Scale(ParentRect().size, _anchorMax - _anchorMin) + _sizeDelta;
                return new Rect(-Vector2.Scale(_pivot, size), size);
            }
        }

        private Rect ParentRect() => parentTransform is RectTransform parentRect ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);

        private float ScreenScale() => drivingCanvas.scaleFactor > 0f ? drivingCanvas.scaleFactor : 1f;

        private Vector2 ScreenSize() => new Vector2(Screen.width, Screen.height) / ScreenScale();

        private Vector2 AnchorReference()
        {
            Rect parentRect = ParentRect();
            Vector2 anchor = _anchorMin + Vector2.Scale(_anchorMax - _anchorMin, _pivot);
            return parentRect.position + Vector2.Scale(anchor, parentRect.size);
        }

        internal override Vector3 GetLocalPosition()
        {
            if (IsScreenRoot)
            {
                return new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            }
            Vector2 reference = AnchorReference();
            return new Vector3(reference.x + _anchoredPosition.x, reference.y + _anchoredPosition.y, localPositionValue.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            _anchoredPosition = new Vector2(value.x, value.y) - AnchorReference();
            localPositionValue.z = value.z;
        }

        internal override Vector3 GetLocalScale()
        {
            if (IsScreenRoot)
            {
                float scale = ScreenScale();
                return new Vector3(scale, scale, scale);
            }
            return localScaleValue;
        }

        // Bottom-left, top-left, top-right, bottom-right, as Unity orders them.
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }

        internal void TakeOver(Transform old)
        {
            localPositionValue = old.localPositionValue;
            localRotationValue = old.localRotationValue;
            localScaleValue = old.localScaleValue;
            _anchoredPosition = new Vector2(old.localPositionValue.x, old.localPositionValue.y);
            parentTransform = old.parentTransform;
            if (parentTransform != null)
            {
                int index = parentTransform.children.IndexOf(old);
                parentTransform.children[index] = this;
                _anchoredPosition = new Vector2(old.localPositionValue.x, old.localPositionValue.y) - AnchorReference();
            }
            children.AddRange(old.children);
            foreach (Transform child in children)
            {
                child.parentTransform = this;
            }
            old.children.Clear();
            old.parentTransform = null;
        }

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            base.CopyEngineState(source, cloner);
            if (source is RectTransform other)
            {
                _anchorMin = other._anchorMin;
                _anchorMax = other._anchorMax;
                _pivot = other._pivot;
                _sizeDelta = other._sizeDelta;
                _anchoredPosition = other._anchoredPosition;
            }
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
