/*
 * Wraps a Vector3 for saving: Serialize passes each component by ref, under the keys "x", "y" and
 * "z", so reading fills the vector in place.
 */
using BeauData;
using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// A saved position.
	/// </summary>
	public struct Vector3Ref : ISerializedObject
	{
		private Vector3 value;

		public Vector3 Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public void Serialize(DataSerializer ioSerializer)
		{
			ioSerializer.Serialize("x", ref value.x);
			ioSerializer.Serialize("y", ref value.y);
			ioSerializer.Serialize("z", ref value.z);
		}
	}
}
