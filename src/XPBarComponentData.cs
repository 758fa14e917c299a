/*
 * Empty data type that lets XPBarComponent satisfy its generic base.
 */
using UnityEngine;
using RalvoNo;

public class XPBarComponentData : AbstractComponentData
{
}
