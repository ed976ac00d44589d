namespace ZenviNia.Unit
{
    /// <summary>
    /// The force units loads are given in, and their factors against the model's newtons.
    /// </summary>
    public static class Units
    {
        public enum Force
        {
            N,
            kN,
            kip,
            lbf,
            Unset
        }

        public enum ForcePerLength
        {
            N_m,
            KiloNewtonPerMetre,
            lbfPerFoot,
            kipPerFoot,
            lbfPerIn,
            kipFootPerIn,
            Unset
        }

        /// <summary>
        /// How many of the unit make one newton: a value in the unit divided by it is in newtons.
        /// </summary>
        public static double getForceUnitFactor(Force unit)
        {
            switch (unit)
            {
                case Force.kN: return 0.001;
                case Force.kip: return 1 / 4448.2216152605;
                case Force.lbf: return 1 / 4.4482216152605;
                default: return 1;
            }
        }

        /// <summary>
        /// How many newtons a metre one of the unit is: a value in the unit times it is in N/m.
        /// </summary>
        public static double getForcePerLengthUnitFactor(ForcePerLength unit)
        {
            switch (unit)
            {
                case ForcePerLength.KiloNewtonPerMetre: return 1000;
                case ForcePerLength.lbfPerFoot: return 14.593902937;
                case ForcePerLength.kipPerFoot: return 14593.902937;
                case ForcePerLength.lbfPerIn: return 175.126835;
                case ForcePerLength.kipFootPerIn: return 175126.835;
                default: return 1;
            }
        }
    }
}
