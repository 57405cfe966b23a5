// Stand-in for Unity's value types and static services (UnityEngine): vectors, colours, time,
// random numbers, logging, the screen, the application, sound, resources and the renderer's
// screenshot types (blank pixels: there is no renderer).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
	}

	/// <summary>Only turns about z are used, so the angle is kept as it is.</summary>
	public struct Quaternion
	{
		public float z;

		public static Quaternion identity => new Quaternion();
		public static Quaternion Euler(float x, float y, float z) => new Quaternion { z = z };
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color red => new Color(1, 0, 0);
		public static Color green => new Color(0, 1, 0);
		public static Color Lerp(Color x, Color y, float t) => new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Time
	{
		public static float time => (float)Host.now;
		public static float deltaTime;
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Application
	{
		public static bool isMobilePlatform;
		public static string loadedLevelName = "Game";

		public static void LoadLevel(string name)
		{
			loadedLevelName = name;
			Host.Clear();
		}
	}

	public class AudioSource : Behaviour
	{
		public void Play() => Host.Sounds.Add(gameObject.name);
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public class HideInInspectorAttribute : Attribute { }

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		public static T Load<T>(string name) where T : TextAsset, new()
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Resources", name + ".txt");
			return File.Exists(path) ? new T { name = name, text = File.ReadAllText(path) } : null;
		}
	}
}

namespace UnityEngine
{
	public enum TextureFormat { RGB24 }

	/// <summary>There is no renderer: a screenshot holds blank pixels.</summary>
	public class Texture2D : Object
	{
		readonly byte[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { pixels = new byte[width * height * 3]; }

		public void ReadPixels(Rect source, int destX, int destY) { }

		public void Apply() { }

		public byte[] EncodeToPNG() => pixels;
	}

	public class WWWForm
	{
		public readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

		public void AddBinaryData(string fieldName, byte[] contents, string fileName) => files[fieldName + ":" + fileName] = contents;
	}
}

namespace UnityEngine
{
	public static class Mathf
	{
		public static int Abs(int value) => Math.Abs(value);

		public static float Abs(float value) => Math.Abs(value);
	}
}
