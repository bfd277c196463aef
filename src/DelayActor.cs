/*
 * Calls an action with its argument once, after a delay. It creates a temporary GameObject whose
 * coroutine waits in scaled seconds, invokes the command, then destroys that object. ActionCommand
 * keeps the generic delegate and data behind the non-generic Command interface, so the actor needs
 * only one field.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 延迟操作。
/// </summary>
public class DelayActor : MonoBehaviour
{
	interface Command
	{
		void Do();
	}

	Command cmd;

	public static void Create<T>(System.Action<T> action, T data, float delayTime) {
		var go = new GameObject("DelayActor");
		var actor = go.AddComponent<DelayActor>();
		actor.Init(new ActionCommand<T>(action, data), delayTime);
	}

	void Init(Command cmd, float delay) {
		this.cmd = cmd;

		StartCoroutine(WaitForAction(delay));
	}

	IEnumerator WaitForAction(float delay) {
		yield return new WaitForSeconds(delay);
		cmd.Do();
		Destroy(gameObject);
	}

	class ActionCommand<T> : Command
	{
		System.Action<T> action;
		T data;

		public ActionCommand(System.Action<T> action, T data) {
			this.action = action;
			this.data = data;
		}

		public void Do() {
			action(data);
		}
	}
}
