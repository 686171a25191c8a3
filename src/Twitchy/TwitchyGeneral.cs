/*
 * Small static helpers for collider bound corners, copying transforms, enum and string conversion,
 * and string membership and byte encoding.
 */
using UnityEngine;

namespace Twitchy
{
	public static class General
	{
		//"collider" should be added to the gameobject beforehand
		public static Vector2[] Get2DGameObjectBoundingVectors(GameObject _go)
		{
			// Corners of the collider's world-space bounds in the XY plane, in the order
			// bottom-left, top-left, top-right, bottom-right; Z is ignored.
			Vector2[] boundingPointAry = new Vector2[4];
			
			float minX = _go.collider.bounds.center.x - _go.collider.bounds.extents.x;
			float maxX = _go.collider.bounds.center.x + _go.collider.bounds.extents.x;
			float minY = _go.collider.bounds.center.y - _go.collider.bounds.extents.y;
			float maxY = _go.collider.bounds.center.y + _go.collider.bounds.extents.y;
			
			boundingPointAry[0] = new Vector2(minX, minY);
			boundingPointAry[1] = new Vector2(minX, maxY);
			boundingPointAry[2] = new Vector2(maxX, maxY);
			boundingPointAry[3] = new Vector2(maxX, minY);
			
			return boundingPointAry;
		}


		public static void TransformCopy(Transform _from, Transform _to)
		{
			// Copies world position and rotation but local scale, so the resulting size matches
			// _from only when both parents have the same scale.
			_to.position = _from.position;
			_to.rotation = _from.rotation;
			_to.localScale = _from.localScale;
		}

		public static T ConvertStringToEnum<T>(string input, bool ignoreCase = true)
		{
			// Enum.Parse throws for a name that matches no member.
			return (T)System.Enum.Parse(typeof(T), input, ignoreCase);
		}

		public static string ConvertGenericToString<T>(T input)
		{
			return input.ToString();
		}
	}
	
	public static class StringCollection
	{
		public static bool IsStringElement(string[] group, string str)
		{
			for (int i = 0; i < group.Length; i++)
			{
				if (str == group[i])
				{
					return true;
				}
			}
			return false;
		}

		public static byte[] GetBytes(string str)
		{
			// Raw UTF-16 code units, two bytes per char in the machine's byte order, so "AB"
			// yields 4 bytes.
			byte[] bytes = new byte[str.Length * sizeof(char)];
			System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}
	}
}
