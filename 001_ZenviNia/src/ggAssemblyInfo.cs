namespace ZenviNia
{
    class ggAssemblyInfo
    {
        internal static  string mVersion = "25.6.27.8";
    }
}
