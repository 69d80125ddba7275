// The view builder: a prefab with component T and, for each serialized field of T that holds a
// component or a GameObject, a child named after the field with that component, wired into the field.
// A button's label is a Text child; a Text field named after a button plus "Text" takes its place.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Views
    {
        public static GameObject Make<T>(string name = null) where T : Component
        {
            GameObject prefab = EngineHost.NewPrefab(name ?? typeof(T).Name, typeof(RectTransform), typeof(T));
            Stretch(prefab);
            T component = prefab.GetComponent<T>();
            for (Type type = typeof(T); type != null && type.Assembly != typeof(MonoBehaviour).Assembly; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && field.GetValue(component) == null)
                    {
                        object part = Part(prefab.transform, field.Name, field.FieldType);
                        if (part != null)
                        {
                            field.SetValue(component, part);
                        }
                    }
                }
            }
            // A Text field named after a Button field plus "Text" is that button's label.
            foreach (Text text in prefab.GetComponentsInChildren<Text>(true))
            {
                Transform button = text.name.EndsWith("Text") ? prefab.transform.Find(text.name.Substring(0, text.name.Length - 4)) : null;
                if (button != null && button.GetComponent<Button>() != null)
                {
                    button.Find("Text").gameObject.SetActive(false);
                    text.transform.SetParent(button, false);
                }
            }
            return prefab;
        }

        // A child of parent named name, holding a part of the given type (null for other field types).
        public static object Part(Transform parent, string name, Type type)
        {
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            GameObject child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            Stretch(child);
            if (type == typeof(GameObject))
            {
                return child;
            }
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                return child.transform;
            }
            Component part = child.AddComponent(type);
            if (part is Button)
            {
                GameObject label = new GameObject("Text", typeof(RectTransform), typeof(Text));
                label.transform.SetParent(child.transform, false);
                label.GetComponent<Text>().text = name;
            }
            return part;
        }

        public static void Stretch(GameObject go)
        {
            RectTransform rect = (RectTransform)go.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
        }
    }
}
