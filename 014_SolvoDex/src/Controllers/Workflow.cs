/*
 * Holds an ordered list of workflow steps, each one of the five Action values, set once through
 * the constructor.
 */
using System;
using System.Collections.Generic;

namespace SolvoDex.Controllers
{
    public class Workflow
    {
        public enum Action { Download, Analyze, Print, Upload, Delete };

        public List<Action> Actions { get; private set; }

        public Workflow(List<Action> actions)
        {
            this.Actions = actions;
        }
    }
}
