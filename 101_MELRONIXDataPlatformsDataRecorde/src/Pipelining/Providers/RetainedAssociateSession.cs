/*
 * Immutable snapshot that ties an associate session's wrapper to its main session key, type and
 * version.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;

internal record RetainedAssociateSession(string MainSessionKey, string AssociateSessionKey, string SessionType, int Version, IClientSessionWrapper ClientSessionWrapper);
