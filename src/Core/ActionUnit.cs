/*
 * Wraps a delegate as a work unit, so Run passes the configuration straight to the supplied
 * action.
 */
using System;
using Utilities;

namespace Core
{
    public class ActionUnit : IWorkUnit
    {
        private readonly Action<Configuration> action;

        public ActionUnit(Action<Configuration> act)
        {
            action = act;
        }

        public void Run(Configuration config)
        {
            action.Invoke(config);
        }
    }

}
