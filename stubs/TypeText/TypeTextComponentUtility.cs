// Stand-in for the typewriter text utility the story scenes use: TypeText shows a Text's string one
// character per interval on the engine's virtual time, then calls back; SkipTypeText shows it whole.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class TypeTextComponentUtility
{
	private class Typing
	{
		public string text;
		public UnityAction onComplete;
	}

	private class Typer : MonoBehaviour { }

	private static readonly Dictionary<Text, Typing> typing = new Dictionary<Text, Typing>();

	public static void TypeText(this Text label, string text, float interval, UnityAction onComplete)
	{
		SkipTypeText(label);
		var entry = new Typing { text = text, onComplete = onComplete };
		typing[label] = entry;
		label.GetComponent<Typer>().StartCoroutine(Run(label, entry, interval));
	}

	public static bool IsSkippable(this Text label)
	{
		return label != null && typing.ContainsKey(label);
	}

	public static void SkipTypeText(this Text label)
	{
		if (label == null || !typing.TryGetValue(label, out Typing entry))
			return;
		label.GetComponent<Typer>().StopAllCoroutines();
		Finish(label, entry);
	}

	private static IEnumerator Run(Text label, Typing entry, float interval)
	{
		for (int i = 0; i <= entry.text.Length; i++)
		{
			label.text = entry.text.Substring(0, i);
			yield return new WaitForSeconds(interval);
		}
		Finish(label, entry);
	}

	private static void Finish(Text label, Typing entry)
	{
		typing.Remove(label);
		label.text = entry.text;
		entry.onComplete?.Invoke();
	}
}
