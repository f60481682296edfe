/*
 * Tracks nested progress ranges on one static stack shared by every instance, and reports their
 * combined position as 0..100 through EcProgress.Current. Create pushes a level with its own
 * maximum, Set and Update move only the innermost level, and Dispose pops that level together with
 * any deeper ones still open. When EcProgress.Current is null, every call does nothing and Set
 * returns true.
 */
using System.Collections.Generic;

namespace EcEniEngine
{
    public class EcProgressBar : System.IDisposable
    {
        class Elem
        {
            public int Value { get; set; }
            public int Max { get; set; }
        }

        private static List<Elem> Stack = new List<Elem>();
        private readonly int _level;

        private EcProgressBar(int max)
        {
            if (EcProgress.Current == null)
                return;

            // Only the outermost level sets the reported range to 0..100.
            if (Stack.Count == 0)
                EcProgress.Current.UseProgress(0, 100);

            Stack.Add(new Elem { Max = max });
            _level = Stack.Count - 1;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            // Levels opened later but not yet disposed are removed too, so the stack shrinks back
            // to this level's depth.
            while (EcProgress.Current != null && Stack.Count > _level)
                Stack.RemoveAt(Stack.Count - 1);
        }

        public static EcProgressBar Create(int max)
        {
            return new EcProgressBar(max);
        }

        public static bool WasCancelPressed()
        {
            return (EcProgress.Current != null && EcProgress.Current.CancelPressed());
        }

        public void EnableLongTimeNotification()
        {
            if (EcProgress.Current == null)
                return;
            EcProgress.Current.EnableLongTimeNotification();
        }

        private Elem GetStackElem()
        {
            if (EcProgress.Current == null)
                return null;

            // Only the innermost open level may move the bar, so an outer level is ignored while a
            // nested one is open.
            if (Stack.Count != _level + 1)
                return null;

            // When Assert flags the stored value as above Max, no update is made.
            if (EcResources.Logger.InternalError.Assert(Stack[Stack.Count - 1].Value <= Stack[Stack.Count - 1].Max, "EcProgressBar.Update(max > value)"))
                return null;

            return Stack[Stack.Count - 1];
        }

        public bool Set(int value)
        {
            var elem = GetStackElem();
            if (elem == null)
                return true;


            // Values may not go backwards; if Assert flags a smaller value, nothing changes.
            if (EcResources.Logger.InternalError.Assert(elem.Value <= value, "EcProgressBar.Set(last > value)"))
                return true;

            elem.Value = value;


            // Each level's share is added to the next outer one, scaled by 1/Max. Example: inner
            // Max 10 Value 5 gives 50; outer Max 4 Value 1 gives 25 + 50/4 = 37.5, reported as 37.
            double pos = 0;
            for (int i = Stack.Count - 1; i >= 0; i--)
            {
                var el = Stack[i];
                var aa = 0.0;
                if (pos > 0)
                    aa = 100.0 / (double)el.Max / 100.0 * pos;

                pos = (100.0 / (double)el.Max) * (double)el.Value + aa;
            }


            return EcProgress.Current.SetProgress((int)pos);
        }


        public bool Update()
        {
            var elem = GetStackElem();
            if (elem == null)
                return true;

            // Advances the innermost level by one step.
            return Set(elem.Value + 1);
        }
    }
}
