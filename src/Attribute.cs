namespace GameDemo
{
    /// <summary>
    /// The values of a land that build cards raise.
    /// </summary>
    class Attribute
    {
        public int Ecology;
        public int Economy;
        public int Energy;
    }
}
