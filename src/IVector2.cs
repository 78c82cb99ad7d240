/*
 * Stores two ints as one value, with a zero constant and a conversion to Unity's float Vector2.
 */
using UnityEngine;

/// <summary>
/// A whole-number map position.
/// </summary>
public struct IVector2 {
	public int x;
	public int y;

	/// <summary>
	/// Same value as default(IVector2), built anew on each read.
	/// </summary>
	public static IVector2 zero { get { return new IVector2(0, 0); } }

	public IVector2 (int x, int y) {
		this.x = x;
		this.y = y;
	}

	public Vector2 toVector2 () {
		return new Vector2(x, y);
	}
}
