using System;
using UnityEngine;

namespace AmplifyMotion
{
	/// <summary>
	/// Unity stores enum fields as their integer values, so keep these explicit numbers unchanged.
	/// </summary>
	[Serializable]
	enum AmplifyMotionObjectType
	{
		None = 0,
		Solid = 1,
		Skinned = 2,
		Cloth = 3,
	}
}
