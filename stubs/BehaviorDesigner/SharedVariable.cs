// Stand-in for BehaviorDesigner.Runtime.SharedVariable (Behavior Designer): a named value a tree and the game share.
namespace BehaviorDesigner.Runtime
{
    public class SharedVariable
    {
        private object value;

        public object GetValue()
        {
            return value;
        }

        internal void SetValue(object value)
        {
            this.value = value;
        }
    }
}
