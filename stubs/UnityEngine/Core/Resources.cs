// Stand-in of the Unity engine (UnityEngine): Resources, loading assets from JSON files under Engine.ResourcesRoot.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static partial class Resources
	{
		// by path; placeholders by path and type
		private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset = LoadFile(path);
			if (asset != null)
			{
				if (systemTypeInstance.IsInstanceOfType(asset))
				{
					return asset;
				}
				GameObject prefab = asset as GameObject;
				if (prefab != null && (typeof(Component).IsAssignableFrom(systemTypeInstance) || systemTypeInstance.IsInterface))
				{
					return prefab.GetComponent(systemTypeInstance);
				}
				return null;
			}
			// A missing file gives a blank placeholder for the types Placeholder accepts and null
			// for the rest; Unity's Load returns null whenever the path has no asset.
			return Placeholder(path, systemTypeInstance);
		}

		// Loads at once; the request is done at the end of the frame.
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest request = new ResourceRequest();
			request.asset = Load(path, type);
			Engine.AddOperation(request);
			return request;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded in this stub; Unity frees assets that nothing references.
			AsyncOperation op = new AsyncOperation();
			Engine.AddOperation(op);
			return op;
		}

		internal static void ClearCache()
		{
			cache.Clear();
		}

		private static Object LoadFile(string path)
		{
			Object asset;
			if (cache.TryGetValue(path, out asset))
			{
				return asset;
			}
			// Unity reads assets built into the player; in this stub a path maps to a JSON file,
			// so "Items/Sword" reads Items/Sword.json under ResourcesRoot.
			string file = Path.Combine(Engine.ResourcesRoot, path + ".json");
			if (File.Exists(file))
			{
				JsonDocumentOptions options = new JsonDocumentOptions();
				options.CommentHandling = JsonCommentHandling.Skip;
				options.AllowTrailingCommas = true;
				using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), options))
				{
					return ReadObject(document.RootElement, typeof(Object), AssetName(path), path);
				}
			}
			return null;
		}

		// A blank engine asset (Sprite, AudioClip, Material, an empty prefab...) named after the path; no text asset.
		private static Object Placeholder(string path, Type type)
		{
			if (type != typeof(GameObject) && (type.Assembly != typeof(Object).Assembly || type.IsAbstract || type == typeof(Object) || type == typeof(TextAsset)
				|| typeof(Component).IsAssignableFrom(type) || !typeof(Object).IsAssignableFrom(type)))
			{
				return null;
			}
			string key = path + "|" + type.FullName;
			Object asset;
			if (!cache.TryGetValue(key, out asset))
			{
				asset = type == typeof(GameObject) ? new GameObject(AssetName(path), true) : (Object)Activator.CreateInstance(type, true);
				asset.name = AssetName(path);
				cache[key] = asset;
			}
			return asset;
		}

		private static string AssetName(string path)
		{
			int slash = path.LastIndexOf('/');
			return slash < 0 ? path : path.Substring(slash + 1);
		}

		private static Type FindType(string name)
		{
			Type type;
			if (types.TryGetValue(name, out type))
			{
				return type;
			}
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(name) ?? assembly.GetType("UnityEngine." + name);
				if (type != null)
				{
					break;
				}
			}
			if (type == null)
			{
				throw new InvalidDataException("Resources: unknown type '" + name + "'");
			}
			types[name] = type;
			return type;
		}

		// An asset as a JSON object: its "$type" (or the declared type), then its fields; `path` caches it before its fields are read.
		private static Object ReadObject(JsonElement json, Type declared, string defaultName, string path)
		{
			JsonElement typeName;
			Type type = json.TryGetProperty("$type", out typeName) ? FindType(typeName.GetString()) : declared;
			JsonElement nameElement;
			string name = json.TryGetProperty("name", out nameElement) && nameElement.ValueKind == JsonValueKind.String ? nameElement.GetString() : defaultName;
			if (type == typeof(GameObject))
			{
				GameObject prefab = new GameObject(name, true);
				if (path != null)
				{
					cache[path] = prefab;
				}
				ReadGameObject(prefab, json);
				return prefab;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject holder = new GameObject(name, true);
				if (path != null)
				{
					cache[path] = holder;
				}
				Component component = holder.AddComponent(type);
				Populate(component, json);
				return component;
			}
			Object asset = (Object)Cloner.Create(type);
			asset.name = name;
			if (path != null)
			{
				cache[path] = asset;
			}
			Populate(asset, json);
			// a loaded ScriptableObject gets OnEnable once its fields are read, as in Unity
			MethodInfo onEnable = asset is ScriptableObject ? type.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
			if (onEnable != null)
			{
				onEnable.Invoke(asset, null);
			}
			return asset;
		}

		private static void ReadGameObject(GameObject go, JsonElement json)
		{
			JsonElement value;
			if (json.TryGetProperty("components", out value))
			{
				HashSet<Component> read = new HashSet<Component>();
				foreach (JsonElement entry in value.EnumerateArray())
				{
					Type type = FindType(entry.GetProperty("$type").GetString());
					Component component = null;
					foreach (Component existing in go.components)
					{
						// the transform, or one that [RequireComponent] already added
						if (existing.GetType() == type && !read.Contains(existing))
						{
							component = existing;
							break;
						}
					}
					if (component == null)
					{
						component = go.AddComponent(type);
					}
					read.Add(component);
					Populate(component, entry);
				}
			}
			if (json.TryGetProperty("children", out value))
			{
				foreach (JsonElement entry in value.EnumerateArray())
				{
					JsonElement nameElement;
					GameObject child = new GameObject(entry.TryGetProperty("name", out nameElement) ? nameElement.GetString() : "GameObject", true);
					ReadGameObject(child, entry);
					child.transform.SetParent(go.transform, false);
				}
			}
		}

		private static void Populate(object target, JsonElement json)
		{
			foreach (JsonProperty property in json.EnumerateObject())
			{
				if (property.Name == "$type" || (property.Name == "name" && target is Object))
				{
					continue;
				}
				System.Reflection.FieldInfo field = Engine.FindField(target.GetType(), property.Name);
				if (field == null)
				{
					Debug.LogWarning("Resources: no field '" + property.Name + "' on " + target.GetType().FullName);
					continue;
				}
				field.SetValue(target, ReadValue(property.Value, field.FieldType));
			}
		}

		private static object ReadValue(JsonElement json, Type type)
		{
			if (json.ValueKind == JsonValueKind.Null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type == typeof(string))
			{
				return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
			}
			if (type == typeof(bool))
			{
				return json.ValueKind == JsonValueKind.Number ? json.GetDouble() != 0 : json.GetBoolean();
			}
			if (type.IsEnum)
			{
				return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString(), true) : Enum.ToObject(type, json.GetInt64());
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				object number = json.ValueKind == JsonValueKind.String ? (object)json.GetString() : json.GetDecimal();
				return Convert.ChangeType(number, type, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (json.ValueKind == JsonValueKind.String)
				{
					return Load(json.GetString(), type);
				}
				return ReadObject(json, type, "", null);
			}
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				Array array = Array.CreateInstance(element, json.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in json.EnumerateArray())
				{
					array.SetValue(ReadValue(item, element), i++);
				}
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement item in json.EnumerateArray())
				{
					list.Add(ReadValue(item, element));
				}
				return list;
			}
			JsonElement typeName;
			if (json.ValueKind == JsonValueKind.Object && json.TryGetProperty("$type", out typeName))
			{
				type = FindType(typeName.GetString());
			}
			object value = Cloner.Create(type);
			Populate(value, json);
			return value;
		}
	}
}
