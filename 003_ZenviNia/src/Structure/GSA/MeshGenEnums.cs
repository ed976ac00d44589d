/*
 * Declares the choices that mesh-generation settings take: a region's kind, several yes/no
 * switches, a density, step, speed, element shape, CAD source and meshing option.
 */
namespace ZenviNia.Structure.GSA
{
    public enum REGIONTYPE { TWOD_MESH, ONED_MESH, VOID }
    /// <summary>
    /// Each NO/YES enum lists NO first, so its default value is NO.
    /// </summary>
    public enum MESHGENBANDWIDTH { NO, YES }
    public enum MESHGENOFFSET { NO, YES }
    public enum MESHGENMEMB { NO, YES }
    public enum MESHGENSS { NO, YES }
    public enum MESHGENDENSITY { SPARSE, MEDIUM, DENSE }
    public enum MESHGENSTEP { NONE, ONE, TWO }
    public enum MESHGENSPEED { NORMAL, FAST }
    public enum MESHGenElem { QUAD, TRI }
    public enum MESHGENCAD { NONE, RHINO }
    public enum MESHINGOPTION { DEFAULT, TRIANGULATE }
}
