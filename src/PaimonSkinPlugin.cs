/*
 * Loads a skin asset bundle embedded in the assembly and registers it with ResourcesAPI under the
 * "@PaimonSkinPlugin" prefix, so that Resources.Load paths starting with that prefix resolve to
 * its assets. It then hooks SurvivorCatalog.Init to append a new skin to the Mage body once the
 * catalog is built. The provider must be registered before the hook fires, because AddPaimonSkin
 * loads its mesh and material through that prefix.
 */
using System;
using System.Reflection;
using BepInEx;
using R2API;
using R2API.Utils;
using RoR2;
using UnityEngine;

namespace PaimonSkinPlugin
{
    [NetworkCompatibility(CompatibilityLevel.NoNeedForSync, VersionStrictness.EveryoneNeedSameModVersion)]
    [R2APISubmoduleDependency(nameof(PrefabAPI), nameof(LoadoutAPI), nameof(SurvivorAPI), nameof(ResourcesAPI), nameof(LanguageAPI))]
    [BepInPlugin("com.melranix.IHerebyGrantPermissionToDeprecateMyModFromThunderstoreBecauseIHaveNotChangedTheName", "IHerebyGrantPermissionToDeprecateMyModFromThunderstoreBecauseIHaveNotChangedTheName", "1.0.0")]
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    public class PaimonSkinPlugin : BaseUnityPlugin
    {
        private void Awake()
        {
            using (var bundleStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PaimonSkinPlugin.Paimonskin"))
            {
                var assetBundle = AssetBundle.LoadFromStream(bundleStream);

                ResourcesAPI.AddProvider(new AssetBundleResourcesProvider("@PaimonSkinPlugin", assetBundle));
            }

            // The original runs first so that the survivor definitions exist before GetSurvivorDef
            // is called.
            On.RoR2.SurvivorCatalog.Init += (orig) =>
            {
                orig();
                AddPaimonSkin();
            };

            // The same token gets a default string and a Japanese string, and NameToken below
            // refers to it.
            LanguageAPI.Add("PAIMON_SKIN", "Paimon");
            LanguageAPI.Add("PAIMON_SKIN", "パイモン", "ja");
        }

        private void AddPaimonSkin()
        {
            SurvivorDef survivor = SurvivorCatalog.GetSurvivorDef(SurvivorIndex.Mage);

            GameObject bodyPrefab = survivor.bodyPrefab;

            // Passing true includes inactive children, so the indices 7 and 6 used below count
            // hidden renderers as well and depend on the prefab's child order.
            Renderer[] renderers = bodyPrefab.GetComponentsInChildren<Renderer>(true);

            ModelSkinController modelSkinController = bodyPrefab.GetComponentInChildren<ModelSkinController>();
            GameObject root = modelSkinController.gameObject;

            // BaseSkins starts the skin from the existing first skin, so only the listed
            // renderers, meshes and material are overridden.
            LoadoutAPI.SkinDefInfo paimonSkin = new LoadoutAPI.SkinDefInfo
            {
                Icon = LoadoutAPI.CreateSkinIcon(Color.black, Color.white, new Color(0.5f, 0.3f, 0f), Color.white),
                Name = "PaimonMage",
                NameToken = "PAIMON_SKIN",
                RootObject = root,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[0]
                },
                UnlockableName = "",
                GameObjectActivations = new SkinDef.GameObjectActivation[0],
                RendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@PaimonSkinPlugin:Assets/Paimon.mat"),
                        defaultShadowCastingMode= UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[7]
                    },
                },
                MeshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@PaimonSkinPlugin:Assets/Paimon.mesh"),
                        renderer = renderers[7]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@PaimonSkinPlugin:Assets/Paimon.mesh"),
                        renderer = renderers[6]
                    }
                },
                
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0]
            };

            // Array.Resize allocates a new array and copies the old entries, so a controller with
            // 2 skins gets a 3-slot array and the new skin lands at index 2.
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(paimonSkin);

            // BodyCatalog still holds the old array for this body, because Resize replaced the
            // controller's array, so its private entry is pointed at the new one.
            SkinDef[][] skins = Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
            Reflection.SetFieldValue(typeof(BodyCatalog), "skins", skins);
        }
    }
}
