// Stand-in for Unity's value types and static services that the scripts call (Unity is not on these
// machines). Time is set by Cena's frames, Input by the host, Social is a sign-in stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => default;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
        public static Vector3 operator /(Vector3 a, float k) => new Vector3(a.x / k, a.y / k, a.z / k);

        /// <summary>Critically damped ease toward target; with no time passing it stays where it is.</summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            // Unlike Unity, which raises smoothTime to a small minimum and also takes a maximum
            // speed and stops overshoot past the target, this stub does none of these, so a
            // smoothTime of 0 makes omega infinite and the result NaN.
            float omega = 2 / smoothTime;
            float x = omega * Time.deltaTime;
            float amortecimento = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
            Vector3 diferenca = current - target;
            Vector3 passo = (currentVelocity + diferenca * omega) * Time.deltaTime;
            currentVelocity = (currentVelocity - passo * omega) * amortecimento;
            return target + (diferenca + passo) * amortecimento;
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public record struct Rect(float x, float y, float width, float height);

    public record struct Color(float r, float g, float b, float a = 1)
    {
        public static Color black => new Color(0, 0, 0);
        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color operator *(Color p, Color q) => new Color(p.r * q.r, p.g * q.g, p.b * q.b, p.a * q.a);
    }

    public record struct GradientColorKey(Color color, float time);

    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];

        public Color Evaluate(float time)
        {
            GradientColorKey anterior = colorKeys[0];
            foreach (GradientColorKey chave in colorKeys)
            {
                if (time <= chave.time)
                {
                    float t = chave.time > anterior.time ? (time - anterior.time) / (chave.time - anterior.time) : 1;
                    Color a = anterior.color, b = chave.color;
                    return new Color(Mathf.Lerp(a.r, b.r, t), Mathf.Lerp(a.g, b.g, t), Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
                }
                anterior = chave;
            }
            return anterior.color;
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public static class Random
    {
        static readonly System.Random gerador = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => gerador.Next(minInclusive, maxExclusive);
        /// <summary>
        /// NextDouble is always below 1, so this never returns maxInclusive, while Unity's float
        /// Range can return its maximum.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)gerador.NextDouble() * (maxInclusive - minInclusive);
    }

    /// <summary>The host (the example, a test) moves the cursor.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        static string pasta;
        /// <summary>The setting PERSISTENT_DATA_PATH, else a folder in the machine's temp; tests give their own.</summary>
        public static string persistentDataPath
        {
            get
            {
                pasta ??= Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "corredor-blocos");
                return Directory.CreateDirectory(pasta).FullName;
            }
            set => pasta = value;
        }
    }

    /// <summary>Public fields to and from JSON; malformed JSON throws ArgumentException, as Unity's does.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions opcoes = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json also writes public properties, which Unity's JsonUtility leaves out,
        /// and a null obj throws here at GetType.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), opcoes);
        public static T FromJson<T>(string json)
        {
            try { return JsonSerializer.Deserialize<T>(json, opcoes); }
            catch (JsonException e) { throw new ArgumentException(e.Message, e); }
        }
    }

    /// <summary>Sign-in stand-in: nobody is signed in unless a test signs in; it keeps the scores reported.</summary>
    public static class Social
    {
        public static LocalUser localUser { get; } = new LocalUser();
        public static List<(long score, string board)> placares = new List<(long, string)>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (localUser.authenticated) placares.Add((score, board));
            callback(localUser.authenticated);
        }
    }

    public class LocalUser
    {
        public bool authenticated;
    }
}
