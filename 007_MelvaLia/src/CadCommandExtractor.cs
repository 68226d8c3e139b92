/*
 * Lists the CAD command names that a built plugin DLL declares, reading its metadata with dnlib
 * rather than running it. Only classes marked with CadCommandContainerAttribute are scanned. Each
 * of their methods carrying a CommandMethod attribute contributes that attribute's first
 * constructor argument as text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using dnlib.DotNet;
using TaldaLor;

namespace MelvaLia
{
    internal static class CadCommandExtractor
    {
        internal static IEnumerable<string> GetCommands(string installationDllPath)
        {
            if (!File.Exists(installationDllPath))
            {
                throw new AcadLoaderException(InstallationErrorCode.CadDllNotFound);
            }

            // The results are fully collected into lists inside this scope because the module is
            // disposed when the method returns.
            using var module = ModuleDefMD.Load(installationDllPath, ModuleDef.CreateModuleContext());
            var classes = module.GetTypes().Where(cls => ClassIsCommandContainer(cls));
            var methods = classes.SelectMany(cls => cls.Methods).Where(m => MethodIsCadCommand(m)).ToList();

            var commands = new List<string>();
            foreach (var method in methods)
            {
                var attribute = method.CustomAttributes.First(atr => AttributeIsCommandMethod(atr));
                // An attribute without constructor arguments names no command, so that method adds
                // nothing.
                if (attribute.ConstructorArguments.Any())
                {
                    commands.Add(attribute.ConstructorArguments.First().Value.ToString());
                }
            }

            return commands;
        }

        private static bool ClassIsCommandContainer(TypeDef cls) =>
            cls.IsClass && cls.HasCustomAttributes && cls.CustomAttributes.Any(atr => atr.TypeFullName.Equals(typeof(CadCommandContainerAttribute).FullName));

        private static bool MethodIsCadCommand(MethodDef method) =>
            method.HasCustomAttributes && method.CustomAttributes.Any(atr => AttributeIsCommandMethod(atr));

        /// <summary>
        /// This is a substring match, so any attribute type whose full name contains
        /// CommandMethodAttribute counts, whatever its namespace.
        /// </summary>
        internal static bool AttributeIsCommandMethod(CustomAttribute atr) =>
            atr.TypeFullName.Contains("CommandMethodAttribute");
    }
}
