/*
 * Base of the session managers that SessionContext creates, initializes in declaration order,
 * updates each frame once the session is ready, and releases in reverse order.
 */
using System;
using System.Collections.Generic;

namespace Game.Session
{
    public abstract class BaseManager
    {
        // The session this manager belongs to; set by Initialize, cleared by Release.
        protected SessionContext ctx;

        public bool initialized { get; private set; }

        // Types of the managers this one relies on (informational: order comes from SessionContext).
        public virtual List<Type> GetManagerDependencies()
        {
            return new List<Type>();
        }

        public virtual void Initialize(SessionContext ctx)
        {
            this.ctx = ctx;
            initialized = true;
        }

        public virtual void Release()
        {
            initialized = false;
            ctx = null;
        }

        public virtual void Update()
        {
        }
    }
}
