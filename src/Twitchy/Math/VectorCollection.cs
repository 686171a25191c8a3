using UnityEngine;

namespace Twitchy.Math
{
	/// <summary>
	/// Static helpers for vector maths. Area tests include the edges.
	/// </summary>
	public static class VectorCollection
	{
		static public Vector3 FloatToVector3(float value)
		{
			return new Vector3(value, value, value);
		}

		static public Vector3 Abs(Vector3 _vector3)
		{
			return new Vector3(Mathf.Abs(_vector3.x), Mathf.Abs(_vector3.y), Mathf.Abs(_vector3.z));
		}

		/// <summary>
		/// Angle is in degrees. A positive angle turns the vector counterclockwise: (1,0) by 90
		/// gives about (0,1).
		/// </summary>
		static public Vector2 RotateVector2(Vector2 _vector, float angle)
		{
			float _angle = angle * Mathf.Deg2Rad;
			float cos = Mathf.Cos(_angle);
			float sin = Mathf.Sin(_angle);
			float x = (_vector.x * cos) - (_vector.y * sin);
			float y = (_vector.x * sin) + (_vector.y * cos);
			return new Vector2(x, y);
		}

		/// <summary>
		/// Same rotation as RotateVector2, but the angle is already in radians.
		/// </summary>
		static public Vector2 RotateVector2ByRadian(Vector2 _vector, float radian)
		{
			float cos = Mathf.Cos(radian);
			float sin = Mathf.Sin(radian);
			float x = (_vector.x * cos) - (_vector.y * sin);
			float y = (_vector.x * sin) + (_vector.y * cos);
			return new Vector2(x, y);
		}

		// overrode the original vecor with given x, y, z value (if not -1)
		static public Vector3 CreateVector(Vector3 baseVector, float x, float y, float z)
		{
			Vector3 ret = Vector3.zero;

			if(x == -1)
				ret.x = baseVector.x;
			else
				ret.x = x;

			if(y == -1)
				ret.y = baseVector.y;
			else
				ret.y = y;

			if(z == -1)
				ret.z = baseVector.z;
			else
				ret.z = z;

			return ret;
		}

		/// <summary>
		/// Same -1 rule as the Vector3 overload, applied to w as well.
		/// </summary>
		static public Vector4 CreateVector(Vector4 baseVector, float x, float y, float z, float w)
		{
			Vector4 ret = Vector4.zero;

			if(x == -1)
				ret.x = baseVector.x;
			else
				ret.x = x;

			if(y == -1)
				ret.y = baseVector.y;
			else
				ret.y = y;

			if(z == -1)
				ret.z = baseVector.z;
			else
				ret.z = z;

			if(w == -1)
				ret.w = baseVector.w;
			else
				ret.w = w;

			return ret;
		}

		/// <summary>
		/// Inclusive on every axis, so a point lying on a face of the box counts as inside.
		/// </summary>
		static public bool IsInArea(Vector3 areaBottomLeftPos, Vector3 areaTopRightPos, Vector3 pos)
		{
			if (areaBottomLeftPos.x <= pos.x &&
				areaBottomLeftPos.y <= pos.y &&
				areaBottomLeftPos.z <= pos.z &&
				areaTopRightPos.x >= pos.x &&
				areaTopRightPos.y >= pos.y &&
				areaTopRightPos.z >= pos.z
				) 
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 2D version of the inclusive box test.
		/// </summary>
		static public bool IsInArea(Vector2 areaBottomLeftPos, Vector2 areaTopRightPos, Vector2 pos)
		{
			if (areaBottomLeftPos.x <= pos.x &&
				areaBottomLeftPos.y <= pos.y &&
				areaTopRightPos.x >= pos.x &&
				areaTopRightPos.y >= pos.y
			) 
			{
				return true;
			}

			return false;
		}

		//	areaBottomLeftPos & areaTopRightPos: Rectangle, objBottomLeftPos & objTopRightPos: Rectangle
		static public bool IsSeeable(Vector2 areaBottomLeftPos, Vector2 areaTopRightPos, Vector2 objBottomLeftPos, Vector2 objTopRightPos) 
		{
			// [case 1]
			// 1. left of the object is on the left of right side of the area. 
			// 2. bottom of the object is on the bottom of the top of the area. 
			// 3. right of the object is on the right of the left of the area. 
			// 4. top of the object is on the top of the bottom of the area.

			// [case 2]
			// 1. right of the object is on the right of the left side of the area. 
			// 2. top of the object is on the top of the bottom of the area. 
			// 3. left of then object is on the left of the right of the area. 
			// 4. bottom of the object is on the bottom of the top of the area.
			if( (areaBottomLeftPos.x <= objTopRightPos.x &&
				areaBottomLeftPos.y <= objTopRightPos.y &&
				areaTopRightPos.x >= objBottomLeftPos.x &&
				areaTopRightPos.y >= objBottomLeftPos.y) ||
				(areaTopRightPos.x >= objBottomLeftPos.x &&
				areaTopRightPos.y >= objBottomLeftPos.y &&
				areaBottomLeftPos.x <= objTopRightPos.x &&
				areaBottomLeftPos.y <= objTopRightPos.y)
			) 
			{
				return true;
			}

			return false;
		}

		//	areaBottomLeftPos & areaTopRightPos: Rectangle, objBottomLeftPos & objTopRightPos: Rectangle
		static public bool IsSeeableDebug(Vector2 areaBottomLeftPos, Vector2 areaTopRightPos, Vector2 objBottomLeftPos, Vector2 objTopRightPos) 
		{
			if( (areaBottomLeftPos.x <= objTopRightPos.x &&
				areaBottomLeftPos.y <= objTopRightPos.y &&
				areaTopRightPos.x >= objBottomLeftPos.x &&
				areaTopRightPos.y >= objBottomLeftPos.y) ||
				(areaTopRightPos.x >= objBottomLeftPos.x &&
				areaTopRightPos.y >= objBottomLeftPos.y &&
				areaBottomLeftPos.x <= objTopRightPos.x &&
				areaBottomLeftPos.y <= objTopRightPos.y)
			) 
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// True only when compared is strictly smaller than comparer on both x and y. Equal on
		/// either axis gives false.
		/// </summary>
		static public bool IsMoreTopRight(Vector2 compared, Vector2 comparer)
		{
			if(compared.x < comparer.x && compared.y < comparer.y)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// True only when compared is strictly greater than comparer on both x and y.
		/// </summary>
		static public bool IsMoreBottomLeft(Vector2 compared, Vector2 comparer)
		{
			if(compared.x > comparer.x && compared.y > comparer.y)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// True if any single axis of compared is strictly smaller. The other axes are not checked.
		/// </summary>
		static public bool IsMoreTopOrRightOrBack(Vector3 compared, Vector3 comparer)
		{
			if(compared.x < comparer.x || compared.y < comparer.y || compared.z < comparer.z)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// True if any single axis of compared is strictly greater.
		/// </summary>
		static public bool IsMoreBottomOrLeftOrFront(Vector3 compared, Vector3 comparer)
		{
			if(compared.x > comparer.x || compared.y > comparer.y || compared.z > comparer.z)
			{
				return true;
			}

			return false;
		}
	}
}
