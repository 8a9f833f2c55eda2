namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// A pair of values.
    /// </summary>
    public class Pair<T0, T1>
    {
        public T0 t0;
        public T1 t1;

        public Pair(T0 t0, T1 t1)
        {
            this.t0 = t0;
            this.t1 = t1;
        }
    }
}
