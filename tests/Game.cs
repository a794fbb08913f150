// A player started on a data folder, through the host's own start and commands. Each Game loads the game,
// the stand-ins and the host anew, as a new start of the program would, so no static state passes from one
// Game to the next.
using System;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Tests run one at a time, as the assembly attribute sets, because run swaps the process-wide
	/// Console.Out.
	/// </summary>
	public sealed class Game : IDisposable
	{
		static readonly string[] PROGRAM_ASSEMBLIES = { "Assembly-CSharp", "Stubs", "Host" };

		public readonly string DataPath;
		readonly bool m_owns_data;
		AssemblyLoadContext m_context;

		/// <summary>
		/// Each Game gets a fresh folder under the temp path, and only such a folder is deleted on
		/// Dispose.
		/// </summary>
		public Game() : this(Path.Combine(Path.GetTempPath(), "prize-claw-tests-" + Guid.NewGuid().ToString("N")), true)
		{
		}

		Game(string data_path, bool owns_data)
		{
			DataPath = data_path;
			m_owns_data = owns_data;
			start();
		}

		/// <summary>
		/// The program's static class or type of that full name, whose public members a test calls by name.
		/// </summary>
		public dynamic type(string full_name)
		{
			return new StaticMembers(find_type(full_name));
		}

		public Type find_type(string full_name)
		{
			// Only assemblies loaded into the current start's context are searched, so a type
			// found belongs to the running start.
			foreach (Assembly assembly in m_context.Assemblies)
			{
				Type found = assembly.GetType(full_name);
				if (found != null)
				{
					return found;
				}
			}
			throw new ArgumentException("no type " + full_name);
		}

		/// <summary>
		/// Runs host commands and returns what they and the game's log printed.
		/// </summary>
		public string run(params string[] lines)
		{
			StringWriter output = new StringWriter();
			TextWriter console = Console.Out;
			// The finally puts Console.Out back even when a command throws.
			Console.SetOut(output);
			try
			{
				foreach (string line in lines)
				{
					type("Host.Commands").run(line, output);
				}
			}
			finally
			{
				Console.SetOut(console);
			}
			return output.ToString();
		}

		/// <summary>
		/// The program quits, and starts again on the same data folder.
		/// </summary>
		public void restart(Action<Game> before_start = null)
		{
			// before_start runs after the quit and before the next start, while type() still
			// reaches the quit program. A change made there must be written to the data folder to
			// reach the next start.
			type("UnityEngine.Hosting.Player").quit();
			if (before_start != null)
			{
				before_start(this);
			}
			start();
		}

		void start()
		{
			// A new context per start gives every static field its initial value again.
			m_context = new ProgramContext();
			foreach (string name in PROGRAM_ASSEMBLIES)
			{
				m_context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name + ".dll"));
			}
			type("Host.Program").start(DataPath);
		}

		public void Dispose()
		{
			if (m_owns_data && Directory.Exists(DataPath))
			{
				Directory.Delete(DataPath, true);
			}
		}

		sealed class ProgramContext : AssemblyLoadContext
		{
			public ProgramContext() : base(isCollectible: true)
			{
			}

			protected override Assembly Load(AssemblyName name)
			{
				// Only the program's own assemblies are loaded anew here. For any other, null lets
				// the default context resolve it, so the tests and the program share those.
				if (PROGRAM_ASSEMBLIES.Contains(name.Name))
				{
					return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
				}
				return null;
			}
		}

		/// <summary>
		/// Calls, reads and writes the public static members of a type by name.
		/// </summary>
		sealed class StaticMembers : DynamicObject
		{
			/// <summary>
			/// FlattenHierarchy also finds public static members declared on a base type.
			/// </summary>
			const BindingFlags STATIC = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
			readonly Type m_type;

			public StaticMembers(Type type)
			{
				m_type = type;
			}

			public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
			{
				// OptionalParamBinding lets a call leave out parameters that have default values.
				result = m_type.InvokeMember(binder.Name, BindingFlags.InvokeMethod | STATIC | BindingFlags.OptionalParamBinding,
					null, null, args);
				return true;
			}

			public override bool TryGetMember(GetMemberBinder binder, out object result)
			{
				PropertyInfo property = m_type.GetProperty(binder.Name, STATIC);
				// A name that is not a property is read as a field.
				result = (property != null) ? property.GetValue(null) : m_type.GetField(binder.Name, STATIC).GetValue(null);
				return true;
			}

			public override bool TrySetMember(SetMemberBinder binder, object value)
			{
				PropertyInfo property = m_type.GetProperty(binder.Name, STATIC);
				if (property != null)
				{
					property.SetValue(null, value);
				}
				else
				{
					m_type.GetField(binder.Name, STATIC).SetValue(null, value);
				}
				return true;
			}
		}
	}
}
