/*
 * Response wrapping a UnitArmMateriaModel.
 */
using System;

[Serializable]
public class UnitArmMateriaRes : BaseMsgPackDataRes
{
    public UnitArmMateriaModel armMateria;
}
