// Stand-in for the foundation library, written from its callers: process, threads, environment,
// random numbers, identifiers and assertions.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace com.dalrilia.openfoundation.util
{
	public sealed class XPSystem
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>Standard output.</summary>
		public static TextWriter Out { get { return Console.Out; } }

		/// <summary>Standard error.</summary>
		public static TextWriter Error { get { return Console.Error; } }

		/// <summary>Milliseconds since 1970-01-01 UTC.</summary>
		public static long GetCurrentTimeMilliSec()
		{
			return (DateTime.UtcNow.Ticks - Epoch.Ticks) / TimeSpan.TicksPerMillisecond;
		}

		public static string NewLine()
		{
			return Environment.NewLine;
		}

		public static void Exit(int code)
		{
			Environment.Exit(code);
		}

		public static string GetDirectorySeparator()
		{
			return Path.DirectorySeparatorChar.ToString();
		}

		public static string GetCurrentDirectory()
		{
			return Directory.GetCurrentDirectory();
		}

		public static string GetLocalHostName()
		{
			return System.Net.Dns.GetHostName();
		}

		/// <summary>Version of the runtime the code runs on.</summary>
		public static string GetDevKitVersion()
		{
			return Environment.Version.ToString();
		}

		/// <summary>True: this library always runs on the .NET runtime (or Mono's).</summary>
		public static bool IsRunningInDotNet()
		{
			return true;
		}
	}

	public sealed class XPEnvironment
	{
		/// <summary>The variable's value, or null when it is not set.</summary>
		public static string GetEnvironmentVariable(string name)
		{
			return Environment.GetEnvironmentVariable(name);
		}
	}

	/// <summary>Work run on an XPThread.</summary>
	public interface IXPRunnable
	{
		void run();
	}

	public enum XPThreadPriority
	{
		LOWEST = ThreadPriority.Lowest,
		BELOW_NORMAL = ThreadPriority.BelowNormal
	}

	/// <summary>A thread running an IXPRunnable (over System.Threading.Thread).</summary>
	public class XPThread
	{
		private readonly Thread m_thread;
		private readonly IXPRunnable m_runnable;

		[ThreadStatic] private static XPThread t_current;

		public XPThread(IXPRunnable runnable) : this(runnable, null) { }

		public XPThread(IXPRunnable runnable, string name)
		{
			m_runnable = runnable;
			m_thread = new Thread(Run);
			if (name != null) m_thread.Name = name;
		}

		private XPThread(Thread t)
		{
			m_thread = t;
		}

		private void Run()
		{
			t_current = this;
			m_runnable.run();
		}

		public virtual void Start() { m_thread.Start(); }
		public virtual void Interrupt() { m_thread.Interrupt(); }
		public virtual bool IsAlive() { return m_thread.IsAlive; }
		public virtual void SetName(string name) { if (m_thread.Name == null) m_thread.Name = name; }
		public virtual string GetName() { return m_thread.Name ?? ("Thread-" + m_thread.ManagedThreadId); }
		public virtual void SetBackground(bool background) { m_thread.IsBackground = background; }
		public virtual void SetPriority(XPThreadPriority priority) { m_thread.Priority = (ThreadPriority)priority; }

		public static XPThread GetCurrentThread()
		{
			return t_current ?? (t_current = new XPThread(Thread.CurrentThread));
		}

		/// <summary>Sleeps; an interrupt surfaces as XPThreadInterruptedException.</summary>
		public static void Sleep(int millis)
		{
			try
			{
				Thread.Sleep(millis);
			}
			catch (ThreadInterruptedException e)
			{
				throw new XPThreadInterruptedException(e);
			}
		}

		/// <summary>Writes the current stack to standard error.</summary>
		public static void DumpStack()
		{
			Console.Error.WriteLine(Environment.StackTrace);
		}
	}

	public class XPRandom
	{
		private readonly Random m_random;

		public XPRandom() { m_random = new Random(); }
		public XPRandom(int seed) { m_random = new Random(seed); }

		/// <summary>Any int, negative ones included.</summary>
		public virtual int NextInt()
		{
			byte[] b = new byte[4];
			lock (m_random) m_random.NextBytes(b);
			return BitConverter.ToInt32(b, 0);
		}

		public virtual long NextLong()
		{
			byte[] b = new byte[8];
			lock (m_random) m_random.NextBytes(b);
			return BitConverter.ToInt64(b, 0);
		}

		/// <summary>A random 64-bit value as 16 hexadecimal digits.</summary>
		public virtual string NextHex()
		{
			return NextLong().ToString("x16");
		}
	}

	/// <summary>Random numbers from the cryptographic generator.</summary>
	public class XPSecureRandom : XPRandom
	{
		private static readonly RandomNumberGenerator s_rng = RandomNumberGenerator.Create();

		public override int NextInt()
		{
			byte[] b = new byte[4];
			NextBytes(b);
			return BitConverter.ToInt32(b, 0);
		}

		public override long NextLong()
		{
			byte[] b = new byte[8];
			NextBytes(b);
			return BitConverter.ToInt64(b, 0);
		}

		private void NextBytes(byte[] bytes)
		{
			lock (s_rng) s_rng.GetBytes(bytes);
		}
	}

	public sealed class XPUUID
	{
		/// <summary>A new UUID in registry form: {XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}.</summary>
		public static string GenerateUUID()
		{
			return Guid.NewGuid().ToString("B").ToUpperInvariant();
		}
	}

	/// <summary>Argument checks that throw XPIllegalArgumentException.</summary>
	public sealed class XPAssert
	{
		/// <summary>Throws XPIllegalArgumentException with the message when value is null.</summary>
		public static void AssertArgumentNotNull(string message, object value)
		{
			if (value == null) throw new XPIllegalArgumentException(message);
		}

		/// <summary>Throws unless min &lt;= value &lt; max.</summary>
		public static void AssertArgumentOutOfRange(string message, int min, int max, int value)
		{
			if (value < min || value >= max) throw new XPIllegalArgumentException(message + " (" + value + " not in [" + min + ", " + max + "))");
		}
	}
}
