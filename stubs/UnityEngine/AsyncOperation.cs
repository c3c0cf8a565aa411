// Stand-in for UnityEngine.AsyncOperation (Unity engine): a scene load in progress; a coroutine that yields it waits until it is done.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
