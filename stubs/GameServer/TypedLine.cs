// Stand-in for the game server: turns a typed line ("Method arg arg...") into a call of that IServiceGameListenerClient method, its arguments parsed from the parameter types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace GameServer
{
    public static class TypedLine
    {
        // Scalars, enums by name, Vector3 "x,y,z", arrays and lists "a,b", dictionaries "k:v,k:v" (list values "a|b"),
        // PlayerMatchInfo by player id.
        public static Action<IServiceGameListenerClient> ToCall(string line, ServerCore server)
        {
            string[] words = (line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                throw new FormatException("Type a listener event, e.g. DralaLioEvent_AddScore 1 2.");
            }
            MethodInfo method = typeof(IServiceGameListenerClient).GetMethods()
                .FirstOrDefault(m => string.Equals(m.Name, words[0], StringComparison.OrdinalIgnoreCase));
            if (method == null)
            {
                throw new FormatException("No listener event " + words[0] + ".");
            }
            ParameterInfo[] parameters = method.GetParameters();
            string usage = method.Name + " " + string.Join(" ", parameters.Select(p => p.Name + ":" + Name(p.ParameterType)));
            if (words.Length - 1 != parameters.Length)
            {
                throw new FormatException("Usage: " + usage);
            }
            object[] args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                try
                {
                    args[i] = Parse(words[i + 1], parameters[i].ParameterType, server);
                }
                catch (Exception e)
                {
                    throw new FormatException("Usage: " + usage + " (" + parameters[i].Name + ": " + e.Message + ")");
                }
            }
            if (method.Name == nameof(IServiceGameListenerClient.UpdateScore) && (UpdateScoreEventType)args[1] == UpdateScoreEventType.RoundCalcul)
            {
                server.AddRound((Dictionary<byte, int>)args[0]);
            }
            return listener =>
            {
                try
                {
                    method.Invoke(listener, args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            };
        }

        public static object Parse(string text, Type type, ServerCore server)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (type == typeof(string))
            {
                return text;
            }
            if (type == typeof(bool))
            {
                return text == "1" || text != "0" && bool.Parse(text);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(Vector3))
            {
                float[] v = Items(text, ',').Select(s => float.Parse(s, inv)).ToArray();
                return new Vector3(v[0], v[1], v[2]);
            }
            if (type == typeof(PlayerMatchInfo))
            {
                return server.FindPlayer(byte.Parse(text, inv));
            }
            if (type.IsArray)
            {
                Type item = type.GetElementType();
                string[] parts = Items(text, ',');
                Array array = Array.CreateInstance(item, parts.Length);
                for (int i = 0; i < parts.Length; i++)
                {
                    array.SetValue(Parse(parts[i], item, server), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return List(Items(text, ','), type, server);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                Type[] kv = type.GetGenericArguments();
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
                foreach (string pair in Items(text, ','))
                {
                    int colon = pair.IndexOf(':');
                    string value = pair.Substring(colon + 1);
                    dictionary[Parse(pair.Substring(0, colon), kv[0], server)] = kv[1].IsGenericType && kv[1].GetGenericTypeDefinition() == typeof(List<>)
                        ? List(Items(value, '|'), kv[1], server)
                        : Parse(value, kv[1], server);
                }
                return dictionary;
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(text, type, inv);
            }
            throw new NotSupportedException(type.Name + " cannot be typed.");
        }

        private static string Name(Type type)
        {
            return type.IsGenericType ? type.Name.Substring(0, type.Name.IndexOf('`')) + "<" + string.Join(",", type.GetGenericArguments().Select(Name)) + ">" : type.Name;
        }

        private static IList List(string[] parts, Type type, ServerCore server)
        {
            IList list = (IList)Activator.CreateInstance(type);
            foreach (string part in parts)
            {
                list.Add(Parse(part, type.GetGenericArguments()[0], server));
            }
            return list;
        }

        private static string[] Items(string text, char separator)
        {
            return text == "-" ? new string[0] : text.Split(separator);
        }
    }
}
