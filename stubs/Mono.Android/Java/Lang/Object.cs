// Stand-in for Mono.Android's Java.Lang.Object: the base of every Java-backed object.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}
