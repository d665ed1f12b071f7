using System.Collections;
using UnityEngine;

public class CoroutineWithData
{
    public Coroutine coroutine;
    public object result;
    private IEnumerator target;

    public CoroutineWithData(MonoBehaviour owner, IEnumerator target)
    {
        this.target = target;
        coroutine = owner.StartCoroutine(run());
    }

    //keep the last value the target yielded, waiting on it like the target would
    private IEnumerator run()
    {
        while (target.MoveNext())
        {
            result = target.Current;
            yield return result;
        }
    }
}
