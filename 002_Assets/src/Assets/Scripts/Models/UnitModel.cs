/*
 * A unit type that adds nothing and only inherits UnitSimpleModel's fields.
 */
using System;

[Serializable]
public class UnitModel : UnitSimpleModel
{
}
