namespace Da
{
    /// <summary>
    /// Turns the XER files the view hands in into a loaded dataset.
    /// </summary>
    public static class DatasetManagement
    {
        /// <summary>The messages of the dataset loading, as an F# union.</summary>
        public abstract class Msg
        {
            public int Tag { get; }

            private Msg(int tag)
            {
                Tag = tag;
            }

            /// <summary>Loads the XER snapshots at these paths as one dataset.</summary>
            public static Msg NewLoadFiles(string[] paths) => new LoadFiles(paths);

            public sealed class LoadFiles : Msg
            {
                public string[] Item { get; }

                internal LoadFiles(string[] item) : base(0)
                {
                    Item = item;
                }
            }
        }
    }
}
