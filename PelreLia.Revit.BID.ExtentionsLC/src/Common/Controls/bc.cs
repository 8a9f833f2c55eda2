namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// A pair of values.
    /// </summary>
    public class bc<T0, T1>
    {
        public T0 t0;
        public T1 t1;

        public bc(T0 t0, T1 t1)
        {
            this.t0 = t0;
            this.t1 = t1;
        }
    }
}
