using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace Ixtezo.Sycle.Tests
{
	/// <summary>
	/// The program's main window for tests. Training and ReRide keep their recovery files beside the
	/// entry assembly, which xunit's AppDomain lacks; the first executable that
	/// AppDomain.ExecuteAssembly runs becomes it, so one whose Main does nothing is made in the test
	/// folder and run once.
	/// </summary>
	static class MainWindow
	{
		internal static Form1 Create()
		{
			if (Assembly.GetEntryAssembly() == null)
			{
				var name = new AssemblyName("SycleTestEntry");
				string folder = AppDomain.CurrentDomain.BaseDirectory;
				var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, folder);
				var type = assembly.DefineDynamicModule(name.Name, name.Name + ".exe").DefineType("Entry", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
				var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
				main.GetILGenerator().Emit(OpCodes.Ret);
				type.CreateType();
				assembly.SetEntryPoint(main);
				assembly.Save(name.Name + ".exe");
				AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(folder, name.Name + ".exe"));
			}
			return new Form1();
		}
	}
}
