/*
 * Declares three quality levels, implicitly numbered 0 to 2 in declaration order.
 */
using UnityEngine;

namespace AmplifyMotion
{
  public enum Quality
  {
    Mobile,
    Standard,
    SoftEdge_SM3
  }
}
