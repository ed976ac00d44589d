/*
 * Plain enumerations whose integer values follow declaration order from 0, tagging acceptance,
 * axes and DSTV data on actions, cross-sections, elements and substructures.
 */
namespace ZenviNia
{
  public enum ACCEPT
  {
    YES,
    NO,
  }

  public enum AXIS
  {
    X,
    Y,
    Z,
  }
}

namespace ZenviNia.DSTV
{
  public enum ActionTypeEnum
  {
    IMPERFECTION,
    PERMANENT,
    VARIABLE,
    EXTRAORDINARY,
  }

  public enum ActionVerfEnum
  {
    E_TH_I_O,
    E_TH_II_O,
    P_TH_I_O,
    P_TH_II_O,
  }

  public enum Cross_SectionTypeEnum
  {
    I,
    L,
    U,
    B,
    RU,
    RO,
    M,
    C,
    T,
    Z,
    KA,
    KQ,
    CCS,
    PL1,
    PL2,
    SO,
    CSE,
  }

  public enum ElementTypeEnum
  {
    BEAM,
    TRUSS,
    CABLE,
    TENSION,
    COMPRESSION,
    ZERO,
    EULER,
  }

  public enum Element_ActionKSEnum
  {
    WCS,
    WCS_ECS,
    SCS,
    SCS_ECS,
    ECS,
  }

  /// <summary>
  /// Same members in the same order as Nodal_ActionRIEnum, so an integer cast between the two keeps
  /// the name.
  /// </summary>
  public enum Element_ActionRIEnum
  {
    UX,
    UY,
    UZ,
    MX,
    MY,
    MZ,
    MW,
  }

  public enum Element_ActionTypeEnum
  {
    FORCE,
    TEMPERATURE,
    IMPERFECTION,
  }

  /// <summary>
  /// SCS is 1 here but 2 in Element_ActionKSEnum, so map between them by name, not by integer.
  /// </summary>
  public enum Nodal_ActionKSEnum
  {
    WCS,
    SCS,
  }

  public enum Nodal_ActionRIEnum
  {
    UX,
    UY,
    UZ,
    MX,
    MY,
    MZ,
    MW,
  }

  public enum Nodal_ActionTypeEnum
  {
    FORCE,
    DISPLACEMENT,
  }

  public enum SubStructureTypeEnum
  {
    TWO_DIM,
    THREE_DIM,
    BEAM_GRID,
    CONT_BEAM,
  }
}
