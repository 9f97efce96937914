#:project ../src/PaimonSkinPlugin.csproj
// The host's part, then the Mage's skins as loadouts and the skin picker read them.
using RoR2;

new UnityEngine.GameObject().AddComponent<PaimonSkinPlugin.PaimonSkinPlugin>();
SurvivorCatalog.Init();

var body = SurvivorCatalog.GetSurvivorDef(SurvivorIndex.Mage).bodyPrefab;
foreach (var skin in BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(body)))
{
    Console.WriteLine($"{skin.name}: {Language.GetString(skin.info.NameToken, "en")} / {Language.GetString(skin.info.NameToken, "ja")}");
    foreach (var info in skin.info.RendererInfos ?? []) Console.WriteLine($"  {info.renderer.name} {info.defaultMaterial.name}");
    foreach (var mesh in skin.info.MeshReplacements ?? []) Console.WriteLine($"  {mesh.renderer.name} {mesh.mesh.name}");
}
