/*
 * Defines IFC enumerations, a serialization format selector and the base contract for IFC
 * entities. Most enums start with NOTDEFINED and USERDEFINED, so their default value is
 * NOTDEFINED. VersionAdded tags the schema release that introduced a type or member, and Obsolete
 * marks a type deprecated in IFC4.
 */
using ZenviNia.STEP;
using Newtonsoft.Json.Linq;

namespace ZenviNia.Ifc
{
  /// <summary>
  /// Chooses among STEP, XML and JSON output forms; STEP is 0 and so is the default value.
  /// </summary>
  public enum FormatIfcSerialization
  {
    STEP,
    XML,
    JSON,
  }

  /// <summary>
  /// Extends the STEP entity contract with the owning database and with JSON export relative to a
  /// host entity, using the given options.
  /// </summary>
  public interface IBaseClassIfc : ISTEPEntity
  {
    DatabaseIfc Database { get; }
    JObject getJson(BaseClassIfc host, BaseClassIfc.SetJsonOptions options);
  }

  [VersionAdded(ReleaseVersion.IFC4)]
  public enum IfcActionRequestTypeEnum
  {
    NOTDEFINED,
    USERDEFINED,
    EMAIL,
    FAX,
    PHONE,
    POST,
    VERBAL,
  }

  [VersionAdded(ReleaseVersion.IFC2x2)]
  public enum IfcActionSourceTypeEnum
  {
    NOTDEFINED,
    USERDEFINED,
    DEAD_LOAD_G,
    COMPLETION_G1,
    LIVE_LOAD_Q,
    SNOW_S,
    WIND_W,
    PRESTRESSING_P,
    SETTLEMENT_U,
    TEMPERATURE_T,
    EARTHQUAKE_E,
    FIRE,
    IMPULSE,
    IMPACT,
    TRANSPORT,
    ERECTION,
    PROPPING,
    SYSTEM_IMPERFECTION,
    SHRINKAGE,
    CREEP,
    LACK_OF_FIT,
    BUOYANCY,
    ICE,
    CURRENT,
    WAVE,
    RAIN,
    BRAKES,
  }

  [VersionAdded(ReleaseVersion.IFC2x2)]
  public enum IfcActionTypeEnum
  {
    NOTDEFINED,
    USERDEFINED,
    PERMANENT_G,
    VARIABLE_Q,
    EXTRAORDINARY_A,
  }

  public enum IfcActuatorTypeEnum
  {
    NOTDEFINED,
    USERDEFINED,
    ELECTRICACTUATOR,
    HANDOPERATEDACTUATOR,
    HYDRAULICACTUATOR,
    PNEUMATICACTUATOR,
    THERMOSTATICACTUATOR,
  }

  public enum IfcAddressTypeEnum
  {
    NOTDEFINED,
    USERDEFINED,
    OFFICE,
    SITE,
    HOME,
    DISTRIBUTIONPOINT,
  }

  /// <summary>
  /// Marked obsolete with the error flag set to false, so code that uses it still compiles, with a
  /// warning.
  /// </summary>
  [System.Obsolete("DEPRECATED IFC4", false)]
  public enum IfcAheadOrBehind
  {
    AHEAD,
    BEHIND,
  }

  public enum IfcAirTerminalBoxTypeEnum
  {
    NOTDEFINED,
    USERDEFINED,
    CONSTANTFLOW,
    VARIABLEFLOWPRESSUREDEPENDANT,
    VARIABLEFLOWPRESSUREINDEPENDANT,
  }

  public enum IfcAirTerminalTypeEnum
  {
    NOTDEFINED,
    USERDEFINED,
    GRILLE,
    REGISTER,
    DIFFUSER,
    LOUVRE,
    EYEBALL,
    IRIS,
    LINEARGRILLE,
    LINEARDIFFUSER,
  }

  public enum IfcAirToAirHeatRecoveryTypeEnum
  {
    NOTDEFINED,
    USERDEFINED,
    FIXEDPLATECOUNTERFLOWEXCHANGER,
    FIXEDPLATECROSSFLOWEXCHANGER,
    FIXEDPLATEPARALLELFLOWEXCHANGER,
    ROTARYWHEEL,
    RUNAROUNDCOILLOOP,
    HEATPIPE,
    TWINTOWERENTHALPYRECOVERYLOOPS,
    THERMOSIPHONSEALEDTUBEHEATEXCHANGERS,
    THERMOSIPHONCOILTYPEHEATEXCHANGERS,
  }

  public enum IfcAlarmTypeEnum
  {
    NOTDEFINED,
    USERDEFINED,
    BELL,
    BREAKGLASSBUTTON,
    LIGHT,
    MANUALPULLBOX,
    SIREN,
    WHISTLE,
    /// <summary>
    /// RAILWAYCROCODILE and RAILWAYDETONATOR are tagged as added in IFC4X3, though the enum itself
    /// has no VersionAdded attribute.
    /// </summary>
    [VersionAdded(ReleaseVersion.IFC4X3)]
    RAILWAYCROCODILE,
    [VersionAdded(ReleaseVersion.IFC4X3)]
    RAILWAYDETONATOR,
  }
}
