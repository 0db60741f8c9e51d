using UnityEngine;

/// <summary>
/// Interim DataAccessor, while DataAccessor.cs is out of the build: it sends through WebClient,
/// which needs AppInit, which needs SeqMap, which needs the accessor, so the four come in together.
/// Whoever brings AppInit and SeqMap in deletes this file and the Compile Remove lines of
/// DataAccessor.cs, WebClient.cs and SettingFiles.cs (src/Game.csproj) and ServerTests.cs
/// (tests/Tests.csproj).
/// </summary>
public class DataAccessor : MonoBehaviour { }
