// Stand-in for BehaviorDesigner.Runtime.BehaviorTree (Behavior Designer): an AI tree component and its shared
// variables. The tree's tasks live in designer assets that are not here, so the variables hold what the game sets.
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class BehaviorTree : MonoBehaviour
    {
        private readonly Dictionary<string, SharedVariable> variables = new Dictionary<string, SharedVariable>();

        public bool StartWhenEnabled { get; set; } = true;
        public bool RestartWhenComplete { get; set; }
        // The tree asset this component runs.
        public ExternalBehavior ExternalBehavior { get; set; }

        // Starts running the tree: the component is enabled.
        public void EnableBehavior()
        {
            enabled = true;
        }

        // Sets the shared variable, creating it on first use.
        public void SetVariableValue(string name, object value)
        {
            if (!variables.TryGetValue(name, out SharedVariable variable)) variables[name] = variable = new SharedVariable();
            variable.SetValue(value);
        }

        // The shared variable with that name, or null.
        public SharedVariable GetVariable(string name)
        {
            variables.TryGetValue(name, out SharedVariable variable);
            return variable;
        }
    }
}
