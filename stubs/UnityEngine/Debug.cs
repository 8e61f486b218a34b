// Stand-in for the Unity engine's Debug log (the engine can't be had here). Every line goes to the
// handlers given to Application.RegisterLogCallback (condition, stack trace, type), and to stderr when
// Host.Echo is set. The stack trace has one "Type:Method(Params)" line per call, up to the frame loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		sealed class Line
		{
			internal LogType type;
			internal string condition, stack;
		}

		static readonly List<Line> pending = new List<Line> ();
		static bool inCallback;

		public static void Log (object message) { Write (LogType.Log, message); }
		public static void LogWarning (object message) { Write (LogType.Warning, message); }
		public static void LogError (object message) { Write (LogType.Error, message); }
		public static void LogError (object message, Object context) { Write (LogType.Error, message); }

		// Condition "<ExceptionType>: <message>", the exception's own stack trace.
		public static void LogException (Exception exception)
		{
			Emit (LogType.Exception, exception.GetType ().Name + ": " + exception.Message, Trace (new StackTrace (exception, false)));
		}

		static void Write (LogType type, object message)
		{
			Emit (type, message == null ? "Null" : message.ToString (), Trace (new StackTrace (1, false)));
		}

		static string Trace (StackTrace st)
		{
			StringBuilder sb = new StringBuilder ();
			StackFrame[] frames = st.GetFrames ();
			if (frames == null)
				return "";
			foreach (StackFrame f in frames) {
				MethodBase m = f.GetMethod ();
				Type t = m != null ? m.DeclaringType : null;
				if (t == null)
					continue;
				if (t == typeof (Host))
					break; // the frame loop: the engine's own code from here
				if (t == typeof (Debug) || t == typeof (Engine) || t == typeof (Messages) || t == typeof (RuntimeMethodHandle)
					|| (t.Namespace != null && t.Namespace.StartsWith ("System.Reflection")))
					continue;
				sb.Append (t.FullName).Append (':').Append (m.Name).Append ('(');
				ParameterInfo[] ps = m.GetParameters ();
				for (int i = 0; i < ps.Length; i++)
					sb.Append (i > 0 ? ", " : "").Append (ps[i].ParameterType.Name);
				sb.Append (")\n");
			}
			return sb.ToString ();
		}

		// Lines written off the thread that runs the frames wait for the next Host.Frame. A line
		// written by a log handler itself reaches no handler (stderr only).
		static void Emit (LogType type, string condition, string stack)
		{
			if (Host.Echo)
				lock (pending)
					Console.Error.WriteLine (type + ": " + condition + (type == LogType.Exception ? "\n" + stack : ""));
			Line line = new Line { type = type, condition = condition, stack = stack };
			if (Thread.CurrentThread.ManagedThreadId != Engine.mainThread) {
				lock (pending)
					pending.Add (line);
				return;
			}
			Dispatch (line);
		}

		static void Dispatch (Line line)
		{
			if (inCallback)
				return;
			inCallback = true;
			try {
				foreach (Application.LogCallback handler in Application.Handlers ())
					try {
						handler (line.condition, line.stack, line.type);
					} catch (Exception e) {
						if (Host.Echo)
							Console.Error.WriteLine ("log callback failed: " + e);
					}
			} finally {
				inCallback = false;
			}
		}

		internal static void Flush ()
		{
			Line[] lines;
			lock (pending) {
				lines = pending.ToArray ();
				pending.Clear ();
			}
			foreach (Line line in lines)
				Dispatch (line);
		}

		internal static void Clear ()
		{
			lock (pending)
				pending.Clear ();
			inCallback = false;
		}
	}
}
