/*
 * Runs one-argument callbacks late in the frame from a single object that persists across scenes.
 * The object is created on first access from a Resources prefab named LateUpdaterArg1, which must
 * carry this component. Each LateUpdate empties the queue in the order callbacks were added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LateUpdaterArg1 : MonoBehaviour {
	static LateUpdaterArg1 instance;

	public static LateUpdaterArg1 Instance
	{
		get{
			if (null == instance) {
				_init();
			}
			return instance;
		}
	}

	static void _init()
	{
		instance = (GameObject.Instantiate(Resources.Load("LateUpdaterArg1",typeof(GameObject))) as GameObject).GetComponent<LateUpdaterArg1>();
        instance.gameObject.name = instance.GetType().Name;
	}

	private Queue<Tuple<Action<object>, object>> actionQueue = new Queue<Tuple<Action<object>, object>>(32);

	void Awake()
	{
		DontDestroyOnLoad (gameObject);
	}

	void LateUpdate()
	{
        // Callbacks added while the queue is draining also run in this same pass.
        while (0 < this.actionQueue.Count) {
            var tuple = this.actionQueue.Dequeue();
            tuple.Item1(tuple.Item2);
        }
    }

    public void AddAction(Action<object> action, object arg)
    {
        this.actionQueue.Enqueue(new Tuple<Action<object>, object>(action, arg));
    }
}
