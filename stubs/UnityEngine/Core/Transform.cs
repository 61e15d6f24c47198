// Stand-in of the Unity engine (UnityEngine): Transform hierarchy with real local/world math, and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		[NonSerialized]
		internal Transform parentTransform;
		[NonSerialized]
		internal readonly List<Transform> children = new List<Transform>();
		[SerializeField]
		private Vector3 m_LocalPosition = Vector3.zero;
		[SerializeField]
		private Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField]
		private Vector3 m_LocalScale = Vector3.one;

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? m_LocalPosition : parentTransform.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation; }
			set { m_LocalRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? m_LocalScale : Vector3.Scale(parentTransform.lossyScale, m_LocalScale); }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			Vector3 p = Quaternion.Inverse(m_LocalRotation) * (local - m_LocalPosition);
			return new Vector3(Divide(p.x, m_LocalScale.x), Divide(p.y, m_LocalScale.y), Divide(p.z, m_LocalScale.z));
		}

		private static float Divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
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

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == parentTransform)
			{
				return;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool was = gameObject.activeInHierarchy;
			// a root keeps its scene; a child follows its root's
			SceneManagement.SceneData scene = root.gameObject.sceneData;
			gameObject.sceneData = null;
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = parent;
			if (parent != null)
			{
				parent.children.Add(this);
			}
			else if (!gameObject.isAsset)
			{
				gameObject.sceneData = scene ?? Engine.SceneForNewObjects();
			}
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
				m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			if (was != gameObject.activeInHierarchy)
			{
				Engine.RefreshTree(gameObject);
			}
		}

		public int GetSiblingIndex()
		{
			return parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			// A root has no order in this stub, so the call does nothing and GetSiblingIndex gives
			// 0 for every root; Unity orders root objects within their scene.
			if (parentTransform == null)
			{
				return;
			}
			List<Transform> list = parentTransform.children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		// A child by name, or a path of names "a/b/c".
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.children)
				{
					if (child.gameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		internal void CopyTransformFrom(Transform source)
		{
			m_LocalPosition = source.m_LocalPosition;
			m_LocalRotation = source.m_LocalRotation;
			m_LocalScale = source.m_LocalScale;
		}
	}

	// Layout is not computed: sizeDelta is the size, the pivot sits at the transform's position.
	public partial class RectTransform : Transform
	{
		[SerializeField]
		private Vector2 m_SizeDelta = new Vector2(100f, 100f);
		[SerializeField]
		private Vector2 m_AnchoredPosition = Vector2.zero;
		[SerializeField]
		private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		[SerializeField]
		private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField]
		private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { m_Pivot = value; }
		}

		// bottom-left, top-left, top-right, bottom-right
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			// Unity derives the rect from the anchors together with sizeDelta; in this stub the
			// rect is sizeDelta placed around the pivot alone. For example, size 100×100 with
			// pivot (0.5, 0.5) gives local corners from (-50, -50) to (50, 50), whatever the
			// anchors.
			float x0 = -m_Pivot.x * m_SizeDelta.x;
			float y0 = -m_Pivot.y * m_SizeDelta.y;
			float x1 = x0 + m_SizeDelta.x;
			float y1 = y0 + m_SizeDelta.y;
			fourCornersArray[0] = TransformPoint(new Vector3(x0, y0, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(x0, y1, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(x1, y1, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(x1, y0, 0f));
		}
	}
}
