/*
 * Marks a class for automatic Unity container registration, recording its Lifestyle and the types
 * to register it under. The constructor without a Lifestyle chains to Transient, and an empty type
 * list makes the class register as itself. Only one is allowed per class, and subclasses do not
 * inherit it.
 */
using System;
using System.Collections.Generic;

namespace Talrarel.Framework.Ioc
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class ComponentAttribute : Attribute
    {
        private readonly Lifestyle _lifestyle;
        private readonly Type[] _registerAsTypes;

        public ComponentAttribute(params Type[] registerAsTypes)
            : this(Lifestyle.Transient, registerAsTypes)
        {
        }

        public ComponentAttribute(Lifestyle lifestyle, params Type[] registerAsTypes)
        {
            _lifestyle = lifestyle;
            _registerAsTypes = registerAsTypes;
        }

        public Lifestyle Lifestyle { get { return _lifestyle; } }
        public IEnumerable<Type> RegisterAsTypes { get { return _registerAsTypes; } }
    }
}
