/*
 * Groups coroutines so that one Coroutine can be yielded until all of them finish. Each member
 * gets a Check watcher that yields on it and then sets its completed flag, and Wait polls those
 * flags every frame, clearing the group once all of them are set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class CoSet {
	public Coroutine func;
	public bool completed;
}

public class CoroutineSet {
	List<CoSet> routines = new List<CoSet>();
	
	IEnumerator Wait() {
		bool comp;
		do {
			comp = true;
			foreach(CoSet c in routines) {
				comp = c.completed && comp;
			}
			// Pauses a frame on each pass, so even an empty group finishes one frame later.
			yield return 1;
		} while(!comp);
		
		routines.Clear();
	}
	
	IEnumerator Check(CoSet c) {
		yield return c.func;
		c.completed = true;
	}
	
	public void Run(IEnumerator function) {
		CoSet cs = new CoSet();
		cs.func = Coroutines.Run(function);
		Coroutines.Run(Check(cs));
		routines.Add(cs);
	}
	
	public Coroutine WaitForCompletion() {
		return Coroutines.Run(Wait());
	}
	
	public static Coroutine Combine(params IEnumerator[] cos) {
		CoroutineSet cSet = new CoroutineSet();
		foreach (IEnumerator a in cos) {
			cSet.Run(a);
		}
		return cSet.WaitForCompletion();
	}
	
	public static Coroutine Combine(params Coroutine[] cos) {
		CoroutineSet cSet = new CoroutineSet();
		foreach (Coroutine a in cos) {
			CoSet cs = new CoSet();
			cs.func = a;
			Coroutines.Run(cSet.Check(cs));
			cSet.routines.Add(cs);
		}
		return cSet.WaitForCompletion();
	}
}
