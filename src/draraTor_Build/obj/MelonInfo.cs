using draraTor;
using MelonLoader;

[assembly: MelonInfo(typeof(draraTor.draraTor), BuildInfo.Name, BuildInfo.Version, BuildInfo.Author, BuildInfo.DownloadLink)]
[assembly: MelonGame("Stress Level Zero", "BONEWORKS")]
