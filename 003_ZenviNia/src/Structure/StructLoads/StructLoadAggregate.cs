namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// Base class for load cases, load case combinations and analysis cases
    /// </summary>
    public class StructLoadAggregate : StructObj
    {
        /// <summary>
        /// Normal Constructor for StructLoadAggregate
        /// </summary>
        public StructLoadAggregate() : base() { }
        /// <summary>
        /// Copy Constructor for StructLoadAggregate
        /// </summary>
        /// <param name="a">StructLoadAggregate</param>
        public StructLoadAggregate(StructLoadAggregate a) : base(a) { }
        /// <summary>
        /// Constructor for StructLoadAggregate
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="name">Name</param>
        public StructLoadAggregate(int id, string name) : base(id, name) { }
    }
}
