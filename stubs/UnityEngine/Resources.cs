// Unity engine stand-in: Resources, read from files under Host.ResourcesRoot (by default the
// "Resources" folder next to the running program; the build copies src/Assets/Resources there).
//
// RESOURCE FILE FORMATS
// A resource path ("Prefabs/CloseButton") names a file in that folder whose name without its last
// extension matches (case-insensitively), or a folder. Loaded assets are cached: the same path gives the
// same object.
// * TextAsset: any file that is not .prefab or .asset (e.g. DataFiles/Game.json, .txt, .bytes):
//   .text (UTF-8) and .bytes.
// * Sprite / Texture2D: any file; a PNG or JPEG gives its size, anything else (an empty marker file is
//   fine) gives an 8x8 blank texture. The sprite is named after the file. A folder is a sliced atlas:
//   LoadAll<Sprite>("Sprites/X") gives one sprite per file under Sprites/X/, sorted by path, each named
//   after its file. Load<Sprite> of a folder gives its first sprite.
// * AudioClip, Font: any file, named after it (Font also from GetBuiltinResource(typeof(Font), "Arial.ttf")).
// * ScriptableObject: "Name.asset", a JSON object naming the type (full name) and field values:
//     { "type": "cyreno.Unity.Framework.Data.GameSettings", "GameVersion": "1.2.3", "PrintDebugLogs": true }
//   Its values are written as in a prefab (below); "res:Path" references work, object paths do not.
// * Prefab (GameObject): "Name.prefab", a JSON object for the root object:
//     {
//       "name": "SettingsDialog",              optional; the file name by default
//       "active": true,                        optional; true by default
//       "components": [                        full type names; a Transform is always there
//         { "type": "UnityEngine.RectTransform", "sizeDelta": [600, 400] },
//         { "type": "Assets.Dialogs.X.Scripts.XDialog", "Title": "Content/Title", "Icon": "res:Sprites/Icon",
//           "Lines": 3, "Locator": null }
//       ],
//       "children": [ { "name": "Background", "components": [ ... ], "children": [ ... ] } ]
//     }
//   Children of an object with a RectTransform get a RectTransform too. A member is a field (any
//   visibility) or a settable property. Values: numbers, booleans, strings; enums by name or number;
//   Vector2/Vector3/Color/Color32/Rect as arrays ([x, y], [r, g, b, a], ...); other structs and
//   [Serializable] classes as JSON objects of their members; arrays and lists as JSON arrays, or a
//   number for an array of that length; a reference to an object of the same prefab by its path from
//   the root ("." for the root, "Content/Title"; the component of the member's type is taken from that
//   object, and added when missing); "res:Path" for an asset loaded with the member's type (a prefab
//   for a GameObject member); null keeps the member null.
//   After loading, Unity's deserialisation is imitated: each serialised field (public or
//   [SerializeField]) of a script that is still null and whose type is GameObject or a component gets a
//   child object named after the field ("Field[i]" for array elements) holding that component, filled
//   the same way (a script type already being filled higher up is referenced instead; nesting stops at
//   6 levels); a Button made this way gets an Image and a child "Text" with a Text. Null strings become
//   "", null arrays and lists empty, null UnityEvents and [Serializable] objects new ones; a Selectable
//   without a target graphic takes the Graphic on its object. So only what the code looks up by name,
//   or needs a value for, has to be written down.
//   Engine components take their property names ("text", "sprite", "color", "sizeDelta",
//   "anchoredPosition", "interactable", "enabled", ...) and these fields: Animator "defaultState" (the
//   state entered whenever it is enabled) and "transitions" (["JackpotAnim>Idle@2.5", "Idle>Play#Play"]:
//   leave a state after so many seconds, or when a trigger is set), ParticleSystem "duration" (1 s by
//   default), "loop", "playOnAwake", Camera "orthographicSize".
//   Scene objects built in code get the same fill from Host.FillSerializedFields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<Tuple<string, Type>, Object> Cache = new Dictionary<Tuple<string, Type>, Object>();
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();
        private static readonly JsonDocumentOptions JsonOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return Matches(path, false).Concat(FolderFiles(path))
                .Select(file => LoadFile(file, systemTypeInstance))
                .FirstOrDefault(asset => asset != null);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return FolderFiles(path).Concat(Matches(path, false))
                .Select(file => LoadFile(file, typeof(T)))
                .Where(asset => asset != null)
                .Cast<T>()
                .ToArray();
        }

        /// <summary>
        /// Every GameObject or component, inactive ones and loaded prefabs included, and loaded
        /// assets of that type.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject gameObject in PlayerLoop.GameObjects.ToArray())
            {
                if (gameObject is T match)
                {
                    found.Add(match);
                }
                found.AddRange(gameObject.components.OfType<T>());
            }
            found.AddRange(Cache.Values.OfType<T>().Where(asset => !(asset is GameObject) && asset != null));
            return found.ToArray();
        }

        public static Object GetBuiltinResource(Type type, string path)
        {
            if (type != typeof(Font))
            {
                return null;
            }
            return Cached(Tuple.Create("builtin:" + path, type), () => new Font { name = Path.GetFileNameWithoutExtension(path) });
        }

        internal static void ClearCache()
        {
            Cache.Clear();
        }

        // ---- files ----

        private static IEnumerable<string> FolderFiles(string path)
        {
            return Matches(path, true).SelectMany(folder => Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(file => file, StringComparer.Ordinal));
        }

        private static IEnumerable<string> Matches(string path, bool folders)
        {
            string relative = path.Replace('\\', '/').Trim('/');
            string directory = Path.Combine(Host.ResourcesRoot, Path.GetDirectoryName(relative) ?? string.Empty);
            string name = Path.GetFileName(relative);
            if (!Directory.Exists(directory))
            {
                return new string[0];
            }
            IEnumerable<string> entries = folders ? Directory.GetDirectories(directory) : Directory.GetFiles(directory);
            return entries
                .Where(entry => string.Equals(folders ? Path.GetFileName(entry) : Path.GetFileNameWithoutExtension(entry), name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(entry => entry, StringComparer.Ordinal)
                .ToList();
        }

        /// <summary>
        /// The asset a file gives for the requested type: the type decides, or for an untyped load
        /// the extension does.
        /// </summary>
        private static Object LoadFile(string file, Type type)
        {
            string extension = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            if (extension == ".prefab")
            {
                return type.IsAssignableFrom(typeof(GameObject)) ? Cached(Tuple.Create(file, typeof(GameObject)), () => Guarded(file, LoadPrefab)) : null;
            }
            if (extension == ".asset")
            {
                Object asset = Cached(Tuple.Create(file, typeof(ScriptableObject)), () => Guarded(file, LoadScriptableObject));
                return asset != null && type.IsInstanceOfType(asset) ? asset : null;
            }
            if (type == typeof(Object))
            {
                switch (extension)
                {
                    case ".png":
                    case ".jpg":
                    case ".jpeg":
                        type = typeof(Texture2D);
                        break;
                    case ".wav":
                    case ".mp3":
                    case ".ogg":
                        type = typeof(AudioClip);
                        break;
                    case ".ttf":
                    case ".otf":
                        type = typeof(Font);
                        break;
                    default:
                        type = typeof(TextAsset);
                        break;
                }
            }
            if (type == typeof(Sprite))
            {
                return Cached(Tuple.Create(file, type), () =>
                {
                    Texture2D texture = LoadTexture(file);
                    Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    sprite.name = name;
                    return sprite;
                });
            }
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                return Cached(Tuple.Create(file, typeof(Texture2D)), () => LoadTexture(file));
            }
            if (type == typeof(AudioClip))
            {
                return Cached(Tuple.Create(file, type), () => new AudioClip { name = name });
            }
            if (type == typeof(Font))
            {
                return Cached(Tuple.Create(file, type), () => new Font { name = name });
            }
            if (type == typeof(TextAsset))
            {
                return Cached(Tuple.Create(file, type), () => new TextAsset(File.ReadAllBytes(file)) { name = name });
            }
            return null;
        }

        private static Object Cached(Tuple<string, Type> key, Func<Object> load)
        {
            Object asset;
            if (!Cache.TryGetValue(key, out asset) || asset == null)
            {
                asset = load();
                Cache[key] = asset;
            }
            return asset;
        }

        /// <summary>
        /// A file that cannot be read is logged and loads as null, as in Unity.
        /// </summary>
        private static Object Guarded(string file, Func<string, Object> load)
        {
            try
            {
                return load(file);
            }
            catch (Exception exception)
            {
                Debug.LogError("Resources: " + file + ": " + exception.Message);
                return null;
            }
        }

        private static Texture2D LoadTexture(string file)
        {
            Texture2D texture = new Texture2D(8, 8) { name = Path.GetFileNameWithoutExtension(file) };
            texture.LoadImage(File.ReadAllBytes(file));
            return texture;
        }

        // ---- ScriptableObject and prefab files ----

        private static Object LoadScriptableObject(string file)
        {
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), JsonOptions))
            {
                Type type = ResolveType(document.RootElement.GetProperty("type").GetString());
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileNameWithoutExtension(file);
                ApplyMembers(asset, document.RootElement, null, null, file);
                Serialization.FillObject(asset, null, new List<Component>(), 0, null);
                return asset;
            }
        }

        /// <summary>
        /// Builds the prefab asset: objects and components, then member values, then the fill.
        /// </summary>
        private static GameObject LoadPrefab(string file)
        {
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), JsonOptions))
            {
                List<Tuple<object, JsonElement>> members = new List<Tuple<object, JsonElement>>();
                HashSet<Tuple<object, FieldInfo>> explicitNulls = new HashSet<Tuple<object, FieldInfo>>();
                PlayerLoop.suspended++;
                try
                {
                    GameObject root = BuildObject(document.RootElement, null, Path.GetFileNameWithoutExtension(file), members);
                    foreach (Tuple<object, JsonElement> entry in members)
                    {
                        ApplyMembers(entry.Item1, entry.Item2, root, explicitNulls, file);
                    }
                    Serialization.Fill(root, explicitNulls);
                    return root;
                }
                finally
                {
                    PlayerLoop.suspended--;
                }
            }
        }

        private static GameObject BuildObject(JsonElement element, GameObject parent, string defaultName, List<Tuple<object, JsonElement>> members)
        {
            JsonElement value;
            string name = element.TryGetProperty("name", out value) ? value.GetString() : defaultName;
            GameObject gameObject;
            if ((object)parent == null)
            {
                gameObject = new GameObject(name) { asset = true, hideFlags = HideFlags.HideInHierarchy };
            }
            else
            {
                gameObject = Serialization.NewChild(parent, name);
            }
            if (element.TryGetProperty("active", out value))
            {
                gameObject.activeSelfFlag = value.GetBoolean();
            }
            if (element.TryGetProperty("components", out value))
            {
                List<Component> claimed = new List<Component>();
                foreach (JsonElement entry in value.EnumerateArray())
                {
                    Type type = ResolveType(entry.GetProperty("type").GetString());
                    // A component already added through [RequireComponent] is the one the file means.
                    Component component = gameObject.components.FirstOrDefault(existing => existing.GetType() == type && !claimed.Contains(existing))
                        ?? gameObject.AddComponent(type);
                    claimed.Add(component);
                    members.Add(Tuple.Create((object)component, entry));
                }
            }
            if (element.TryGetProperty("children", out value))
            {
                foreach (JsonElement child in value.EnumerateArray())
                {
                    BuildObject(child, gameObject, "GameObject", members);
                }
            }
            return gameObject;
        }

        private static void ApplyMembers(object target, JsonElement element, GameObject root, HashSet<Tuple<object, FieldInfo>> explicitNulls, string file)
        {
            foreach (JsonProperty property in element.EnumerateObject())
            {
                if (property.Name == "type")
                {
                    continue;
                }
                FieldInfo field = null;
                PropertyInfo setter = null;
                for (Type declaring = target.GetType(); declaring != null && field == null && setter == null; declaring = declaring.BaseType)
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    field = declaring.GetField(property.Name, flags);
                    PropertyInfo candidate = field == null ? declaring.GetProperty(property.Name, flags) : null;
                    setter = candidate != null && candidate.CanWrite ? candidate : null;
                }
                if (field == null && setter == null)
                {
                    Debug.LogError(file + ": " + target.GetType().FullName + " has no member " + property.Name);
                    continue;
                }
                Type type = field != null ? field.FieldType : setter.PropertyType;
                object value = ConvertValue(property.Value, type, root, explicitNulls, file);
                if (field != null)
                {
                    field.SetValue(target, value);
                    if (value == null && explicitNulls != null)
                    {
                        explicitNulls.Add(Tuple.Create(target, field));
                    }
                }
                else
                {
                    setter.SetValue(target, value);
                }
            }
        }

        private static object ConvertValue(JsonElement value, Type type, GameObject root, HashSet<Tuple<object, FieldInfo>> explicitNulls, string file)
        {
            if (value.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (type == typeof(string))
            {
                return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
            }
            if (type.IsEnum)
            {
                return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString(), true) : Enum.ToObject(type, value.GetInt64());
            }
            if (type == typeof(bool))
            {
                return value.GetBoolean();
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(value.GetDecimal(), type, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return ResolveReference(value.GetString(), type, root, file);
            }
            if (type.IsArray || Serialization.IsList(type))
            {
                Type elementType = Serialization.ElementType(type);
                List<object> items = value.ValueKind == JsonValueKind.Number
                    ? Enumerable.Repeat<object>(null, value.GetInt32()).ToList()
                    : value.EnumerateArray().Select(item => ConvertValue(item, elementType, root, explicitNulls, file)).ToList();
                IList result = type.IsArray ? (IList)Array.CreateInstance(elementType, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    if (type.IsArray)
                    {
                        result[i] = items[i] ?? (elementType.IsValueType ? Activator.CreateInstance(elementType) : null);
                    }
                    else
                    {
                        result.Add(items[i]);
                    }
                }
                return result;
            }
            if (value.ValueKind == JsonValueKind.Array)
            {
                // A struct from its constructor with that many numbers: Vector2, Vector3, Color, Color32, Rect.
                JsonElement[] numbers = value.EnumerateArray().ToArray();
                ConstructorInfo constructor = type.GetConstructors().First(candidate => candidate.GetParameters().Length == numbers.Length && candidate.GetParameters().All(parameter => parameter.ParameterType.IsPrimitive));
                object[] arguments = constructor.GetParameters().Select((parameter, i) => Convert.ChangeType(numbers[i].GetDecimal(), parameter.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                return constructor.Invoke(arguments);
            }
            object instance = Serialization.New(type);
            ApplyMembers(instance, value, root, explicitNulls, file);
            return instance;
        }

        private static Object ResolveReference(string reference, Type type, GameObject root, string file)
        {
            if (reference.StartsWith("res:"))
            {
                return Load(reference.Substring(4), type);
            }
            Transform found = (object)root == null ? null : reference == "." || reference == string.Empty ? root.transform : root.transform.Find(reference);
            if (found == null)
            {
                Debug.LogError(file + ": no object " + reference);
                return null;
            }
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                return found.gameObject;
            }
            return found.GetComponent(type) ?? (type.IsAbstract ? null : found.gameObject.AddComponent(type));
        }

        /// <summary>
        /// A type by full name, from the loaded assemblies or else from those next to the program.
        /// </summary>
        internal static Type ResolveType(string name)
        {
            Type type;
            if (Types.TryGetValue(name, out type))
            {
                return type;
            }
            type = Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(name)).FirstOrDefault(found => found != null);
            if (type == null)
            {
                foreach (string library in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    try
                    {
                        type = Assembly.Load(AssemblyName.GetAssemblyName(library)).GetType(name);
                    }
                    catch (Exception)
                    {
                        // Not a loadable assembly.
                    }
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            if (type == null)
            {
                throw new TypeLoadException("Resources: no type " + name);
            }
            Types[name] = type;
            return type;
        }
    }
}
