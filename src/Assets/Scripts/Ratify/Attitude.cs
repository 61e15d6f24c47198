/*
 * Holds a leaning clamped to the range -1 to 1 by the constructor. Adding or subtracting a float
 * builds a new Attitude, so 0.8 + 0.5 gives 1, not 1.3. The two side shares always sum to 1: a
 * value of 0.5 gives 0.75 Federalist and 0.25 Anti-Federalist. The difference of two attitudes is
 * a raw float between -2 and 2. Equality compares the float exactly, and default(Attitude) equals
 * Neutral.
 */
using BeauData;
using System;
using UnityEngine;

namespace Ratify
{
	/// <summary>
	/// A state's leaning, from -1 (Anti-Federalist) to 1 (Federalist).
	/// </summary>
	[Serializable]
	public struct Attitude : ISerializedObject
	{
		public static readonly Attitude Neutral = new Attitude(0);

		[SerializeField]
		private float value;

		public Attitude(float value)
		{
			this.value = Mathf.Clamp(value, -1, 1);
		}

		public float Value
		{
			get { return value; }
		}

		// Share of the pie chart for each side
		public float FederalistValue
		{
			get { return (1 + value) / 2; }
		}
		public float AntiFederalistValue
		{
			get { return (1 - value) / 2; }
		}

		public bool IsLeaningFederalist
		{
			get { return value > 0; }
		}
		public bool IsLeaningAntiFederalist
		{
			get { return value < 0; }
		}

		public static Attitude operator +(Attitude attitude, float change)
		{
			return new Attitude(attitude.value + change);
		}

		public static Attitude operator -(Attitude attitude, float change)
		{
			return new Attitude(attitude.value - change);
		}

		/// <summary>
		/// Unclamped: -1 minus 1 gives -2.
		/// </summary>
		public static float operator -(Attitude a, Attitude b)
		{
			return a.value - b.value;
		}

		public static bool operator ==(Attitude a, Attitude b)
		{
			return a.value == b.value;
		}

		public static bool operator !=(Attitude a, Attitude b)
		{
			return a.value != b.value;
		}

		public override bool Equals(object obj)
		{
			return obj is Attitude && ((Attitude)obj).value == value;
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public void Serialize(DataSerializer ioSerializer)
		{
			ioSerializer.Serialize("Value", ref value);
		}
	}
}
