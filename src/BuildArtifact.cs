/*
 * Holds one build's project, version, stage and timestamp as public fields and formats them as a
 * single line.
 */
using System;

[Serializable] // simple json serializable
public sealed class BuildArtifact
{
	public string project;
	public string version;
	public string stage;
	public DateTime timestamp;

	public override string ToString ()
	{
		return string.Format ("[BuildArtifact] project:{0}, version:{1}, stage:{2}, timestamp:{3}", project, version, stage, timestamp);
	}
}
