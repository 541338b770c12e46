/*
 * Holds eight default MD5 parameter names and a helper that runs a warning action only the first
 * time each parameter is seen.
 */
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.PCUDash.Models;

internal static class Translation
{
	public static readonly IEnumerable<string> DefaultMD5Parameter = new[]
	{
		"NPCUMD5Result1",
		"NPCUMD5Result2",
		"NPCUMD5Result3",
		"NPCUMD5Result4",
		"NPCUMD5Result5",
		"NPCUMD5Result6",
		"NPCUMD5Result7",
		"NPCUMD5Result8",
	};
}

internal static class TranslationParametersExtensions
{
	public static void SetDefaultMD5ParameterNotRecognisedWarning(this HashSet<string> parameterWarnings, string parameter, Action action)
	{
		if (parameterWarnings.Contains(parameter)) return;
		// The parameter is recorded before the action runs, so if the action throws, later calls
		// will not run it again.
		parameterWarnings.Add(parameter);
		action();
	}
}
