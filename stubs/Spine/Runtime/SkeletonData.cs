// Stand-in for the Spine runtime's Spine.SkeletonData (and the part of SkeletonJson that reads animation lengths and event keys): the shared setup of one Spine art.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Spine {
	public class SkeletonData {
		/// <summary>Seconds an animation lasts when the data gives it no length (or there is no data).</summary>
		public const float DefaultDuration = 1f;

		internal Skin defaultSkin;
		readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
		readonly Dictionary<string, EventData> events = new Dictionary<string, EventData>();
		readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();
		readonly List<string> slotNames = new List<string>();

		public SkeletonData () {
			defaultSkin = new Skin();
			skins["default"] = defaultSkin;
		}

		/// <summary>
		/// Only the art's name and its JSON (when there is one) are known, not its full lists, so a
		/// non-empty name that the JSON does not list is taken as an animation of the art (the real
		/// data had it) lasting DefaultDuration. An empty or null name finds nothing.
		/// </summary>
		public Animation FindAnimation (string animationName) {
			if (string.IsNullOrEmpty(animationName)) return null;
			Animation animation;
			if (!animations.TryGetValue(animationName, out animation)) {
				animation = new Animation(animationName, DefaultDuration);
				animations[animationName] = animation;
			}
			return animation;
		}

		/// <summary>Slots are numbered in the order they are first asked for.</summary>
		public int FindSlotIndex (string slotName) {
			if (string.IsNullOrEmpty(slotName)) return -1;
			int index = slotNames.IndexOf(slotName);
			if (index >= 0) return index;
			slotNames.Add(slotName);
			return slotNames.Count - 1;
		}

		/// <summary>As FindAnimation: a skin asked for by name is made empty on first ask.</summary>
		public Skin FindSkin (string skinName) {
			if (string.IsNullOrEmpty(skinName)) return null;
			Skin skin;
			if (!skins.TryGetValue(skinName, out skin)) {
				skin = new Skin();
				skins[skinName] = skin;
			}
			return skin;
		}

		EventData FindOrAddEvent (string eventName) {
			EventData data;
			if (!events.TryGetValue(eventName, out data)) {
				data = new EventData(eventName);
				events[eventName] = data;
			}
			return data;
		}

		/// <summary>
		/// Reads a Spine skeleton JSON as the editor exports it. Of it only "animations" is used: each
		/// animation lasts as long as its last key (the largest "time" anywhere in its timelines) and
		/// keeps its "events" keys ({"time", "name"}). A text that is not such JSON gives the data no
		/// animations (every animation then lasts DefaultDuration and has no events).
		/// </summary>
		internal static SkeletonData ReadJson (string name, string json) {
			SkeletonData data = new SkeletonData();
			if (string.IsNullOrWhiteSpace(json)) return data;
			try {
				using (JsonDocument doc = JsonDocument.Parse(json)) {
					JsonElement root = doc.RootElement;
					JsonElement anims;
					if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("animations", out anims) || anims.ValueKind != JsonValueKind.Object)
						return data;
					foreach (JsonProperty anim in anims.EnumerateObject()) {
						float last = LastTime(anim.Value);
						Animation animation = new Animation(anim.Name, last > 0 ? last : DefaultDuration);
						JsonElement keys;
						if (anim.Value.ValueKind == JsonValueKind.Object && anim.Value.TryGetProperty("events", out keys) && keys.ValueKind == JsonValueKind.Array) {
							foreach (JsonElement key in keys.EnumerateArray()) {
								JsonElement nameValue, timeValue;
								if (key.ValueKind != JsonValueKind.Object || !key.TryGetProperty("name", out nameValue) || nameValue.ValueKind != JsonValueKind.String) continue;
								float time = key.TryGetProperty("time", out timeValue) && timeValue.ValueKind == JsonValueKind.Number ? (float)timeValue.GetDouble() : 0f;
								animation.events.Add(new Event(time, data.FindOrAddEvent(nameValue.GetString())));
							}
							animation.events.Sort((x, y) => x.time.CompareTo(y.time));
						}
						data.animations[anim.Name] = animation;
					}
				}
			} catch (JsonException e) {
				UnityEngine.Debug.LogWarning("Spine: skeleton JSON of '" + name + "' could not be read: " + e.Message);
			}
			return data;
		}

		static float LastTime (JsonElement e) {
			float last = 0f;
			if (e.ValueKind == JsonValueKind.Object) {
				foreach (JsonProperty p in e.EnumerateObject()) {
					if (p.Name == "time" && p.Value.ValueKind == JsonValueKind.Number)
						last = Math.Max(last, (float)p.Value.GetDouble());
					else
						last = Math.Max(last, LastTime(p.Value));
				}
			} else if (e.ValueKind == JsonValueKind.Array) {
				foreach (JsonElement item in e.EnumerateArray())
					last = Math.Max(last, LastTime(item));
			}
			return last;
		}
	}
}
