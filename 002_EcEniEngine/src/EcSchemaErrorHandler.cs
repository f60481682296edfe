using System;
using System.Collections.Generic;

namespace EcEniEngine
{
    /// <summary>
    /// Collects the errors of reading one file against several schema sets. The error that was
    /// raised furthest into the file is the one reported, since that set fitted the file best.
    /// </summary>
    internal class EcSchemaErrorHandler
    {
        readonly List<Tuple<int, int, Exception>> _errors = new List<Tuple<int, int, Exception>>();

        public void Clear()
        {
            _errors.Clear();
        }

        public void Add(int line, int pos, Exception exception)
        {
            _errors.Add(Tuple.Create(line, pos, exception));
        }

        public void Get(out int line, out int pos, out Exception exception)
        {
            line = 0;
            pos = 0;
            exception = null;
            foreach (var error in _errors)
            {
                if (exception == null || error.Item1 > line || (error.Item1 == line && error.Item2 > pos))
                {
                    line = error.Item1;
                    pos = error.Item2;
                    exception = error.Item3;
                }
            }
        }
    }
}
