// Stand-in for Unity's prefab assets: a prefab shipped under Resources as a plain JSON ".prefab" file
// { "name", "tag", "layer", "active", "position", "components": [ { "type", "fields": { member: value } } ], "children": [ ... ] }.
// A string value "#path" in an object-typed member (a serializable class's or list's too) refers to the object at that path inside the prefab ("#" is the root);
// an object value in an asset-typed member (e.g. a controller with its clips) is an asset held inline with those members.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Prefab
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static GameObject Build(string json, string name)
        {
            List<Action> links = new List<Action>();
            using JsonDocument doc = JsonDocument.Parse(json);
            GameObject root = Node(doc.RootElement, null, name, links, null);
            foreach (Action link in links) link();
            return root;
        }

        static GameObject Node(JsonElement e, Transform parent, string name, List<Action> links, GameObject root)
        {
            GameObject go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : name, true);
            root = root ?? go;
            if (parent != null) go.transform.SetParent(parent, false);
            if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (e.TryGetProperty("position", out JsonElement pos)) go.transform.localPosition = (Vector3)Value(pos, typeof(Vector3), null);
            if (e.TryGetProperty("active", out JsonElement active)) go.SetActive(active.GetBoolean());
            if (e.TryGetProperty("components", out JsonElement components))
                foreach (JsonElement c in components.EnumerateArray())
                {
                    Component component = go.AddComponent(FindType(c.GetProperty("type").GetString()));
                    if (!c.TryGetProperty("fields", out JsonElement fields)) continue;
                    foreach (JsonProperty field in fields.EnumerateObject())
                    {
                        JsonElement value = field.Value.Clone();
                        GameObject prefabRoot = root;
                        links.Add(() => Assign(component, field.Name, value, prefabRoot));
                    }
                }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray()) Node(child, go.transform, "GameObject", links, root);
            return go;
        }

        static Type FindType(string typeName)
        {
            Type t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException x) { return x.Types.Where(y => y != null); } })
                .FirstOrDefault(y => typeof(Component).IsAssignableFrom(y) && (y.FullName == typeName || y.Name == typeName));
            if (t == null) throw new TypeLoadException("Prefab component type not found: " + typeName);
            return t;
        }

        static void Assign(Component component, string member, JsonElement value, GameObject root)
        {
            for (Type t = component.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, Members | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(component, Value(value, f.FieldType, root)); return; }
                PropertyInfo p = t.GetProperty(member, Members | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(component, Value(value, p.PropertyType, root)); return; }
            }
            throw new MissingMemberException(component.GetType().Name, member);
        }

        static object Value(JsonElement value, Type type, GameObject root)
        {
            if (typeof(Object).IsAssignableFrom(type) && value.ValueKind == JsonValueKind.String && value.GetString().StartsWith("#"))
            {
                string path = value.GetString().Substring(1);
                Transform target = path.Length == 0 ? root.transform : root.transform.Find(path);
                if (target == null) throw new ArgumentException("Prefab path not found: " + path);
                return type == typeof(GameObject) ? target.gameObject : type == typeof(Transform) ? target : (object)target.GetComponent(type);
            }
            // An asset held inline (e.g. an Animator's controller with its clips, a clip's events): a new one with the given members.
            if ((typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) || type == typeof(AnimationEvent)) && value.ValueKind == JsonValueKind.Object)
            {
                object asset = Activator.CreateInstance(type, true);
                foreach (JsonProperty p in value.EnumerateObject())
                {
                    PropertyInfo prop = type.GetProperty(p.Name, Members);
                    if (prop != null && prop.CanWrite) { prop.SetValue(asset, Value(p.Value, prop.PropertyType, root)); continue; }
                    FieldInfo field = type.GetField(p.Name, Members);
                    if (field == null) throw new MissingMemberException(type.Name, p.Name);
                    field.SetValue(asset, Value(p.Value, field.FieldType, root));
                }
                return asset;
            }
            if (type.IsArray && value.ValueKind == JsonValueKind.Array && (typeof(Object).IsAssignableFrom(type.GetElementType()) || type.GetElementType() == typeof(AnimationEvent)))
            {
                JsonElement[] items = value.EnumerateArray().ToArray();
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Value(items[i], type.GetElementType(), root), i);
                return array;
            }
            // A serialized list (of references, values or serializable classes): each item read as its own member.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value.ValueKind == JsonValueKind.Array)
            {
                System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (JsonElement item in value.EnumerateArray()) list.Add(Value(item, type.GetGenericArguments()[0], root));
                return list;
            }
            if (type.IsEnum) return Enum.Parse(type, value.GetString());
            if (type.IsPrimitive || type == typeof(string)) return JsonSerializer.Deserialize(value.GetRawText(), type);
            if (value.ValueKind == JsonValueKind.Array) return Link(JsonUtility.ReadValue(value.GetRawText(), type), value, root);
            return Link(JsonUtility.FromJson(value.GetRawText(), type), value, root);
        }

        // References ("#path") inside a serializable class or list (e.g. a slot's anchor), set after JsonUtility read the rest.
        static object Link(object target, JsonElement e, GameObject root)
        {
            if (target == null) return null;
            if (e.ValueKind == JsonValueKind.Array && target is System.Collections.IList list)
            {
                Type item = target.GetType().IsArray ? target.GetType().GetElementType() : target.GetType().GetGenericArguments().FirstOrDefault();
                JsonElement[] items = e.EnumerateArray().ToArray();
                for (int i = 0; i < items.Length && i < list.Count && item != null; i++) list[i] = Member(list[i], items[i], item, root);
            }
            else if (e.ValueKind == JsonValueKind.Object)
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    FieldInfo f = null;
                    for (Type t = target.GetType(); t != null && f == null; t = t.BaseType) f = t.GetField(p.Name, Members | BindingFlags.DeclaredOnly);
                    if (f != null) f.SetValue(target, Member(f.GetValue(target), p.Value, f.FieldType, root));
                }
            return target;
        }

        static object Member(object current, JsonElement e, Type type, GameObject root)
        {
            if (typeof(Object).IsAssignableFrom(type)) return e.ValueKind == JsonValueKind.String && e.GetString().StartsWith("#") ? Value(e, type, root) : current;
            return e.ValueKind == JsonValueKind.Object || e.ValueKind == JsonValueKind.Array ? Link(current, e, root) : current;
        }
    }
}
