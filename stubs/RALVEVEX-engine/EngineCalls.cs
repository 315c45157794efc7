// Stands in for the native engine's entry points as the wrapper calls them (one declaration per
// call shape, parameter types taken from the call sites). Each keeps its state in NativeState:
// Set*/Enable* store their values on the object, Get*/Is* read them back, Create*/Load*/Add*
// make new objects or numbered items, other calls record their last arguments. No rendering.
// Generated once from the call sites and then kept as a plain file.
using System;
namespace RALVEVEX
{
	public unsafe partial struct CTVActor
	{
		public int AddAnimationRange(int a0, float a1, float a2, sbyte* a3) { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Add("AddAnimationRange", a0, a1, a2, NativeState.S(a3))); }
		public void AttachTo(cCONST_TV_NODETYPE a0, int a1, int a2, bool a3, bool a4) { NativeState.Of(Self(), "CTVActor").Call("AttachTo", a0, a1, a2, a3, a4); }
		public void BindToActor(CTVActor* a0) { NativeState.Of(Self(), "CTVActor").Call("BindToActor", (System.IntPtr)a0); }
		public void BlendAnimationTo(int a0, float a1) { NativeState.Of(Self(), "CTVActor").Call("BlendAnimationTo", a0, a1); }
		public void ComputeNormals() { NativeState.Of(Self(), "CTVActor").Call("ComputeNormals"); }
		public void DeleteAnimationRange(int a0) { NativeState.Of(Self(), "CTVActor").Call("DeleteAnimationRange", a0); }
		public void Destroy() { NativeState.Forget(Self()); }
		public CTVActor* Duplicate(sbyte* a0) { return (CTVActor*)NativeState.Of(Self(), "CTVActor").Make("Duplicate", "CTVActor", NativeState.S(a0)); }
		public void Enable(bool a0) { NativeState.Of(Self(), "CTVActor").Set("Enabled", a0); }
		public void EnableMotionBlur(bool a0) { NativeState.Of(Self(), "CTVActor").Set("MotionBlur", a0); }
		public void ExportAnimations(sbyte* a0, int a1) { bool ok = NativeState.Of(Self(), "CTVActor").SaveTo(NativeState.S(a0)); }
		public void ForceMatrixUpdate() { NativeState.Of(Self(), "CTVActor").Call("ForceMatrixUpdate"); }
		public int GetAnimationCount() { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("AnimationCount")); }
		public int GetAnimationID() { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("AnimationID")); }
		public int GetAnimationIDByName(sbyte* a0) { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("AnimationIDByName", NativeState.S(a0))); }
		public float GetAnimationLength(int a0) { object[] r = NativeState.Of(Self(), "CTVActor").Item(a0); return r == null ? 0 : (float)r[2] - (float)r[1]; }
		public sbyte* GetAnimationName(int a0) { return NativeState.Str(NativeState.Of(Self(), "CTVActor").GetAt("AnimationName", a0)); }
		public int GetBlendedAnimationID(int a0) { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("BlendedAnimationID", a0)); }
		public float GetBlendedAnimationKeyFrame(int a0) { return NativeState.To<float>(NativeState.Of(Self(), "CTVActor").Get("BlendedAnimationKeyFrame", a0)); }
		public int GetBoneCount() { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("BoneCount")); }
		public int GetBoneID(sbyte* a0) { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("BoneID", NativeState.S(a0))); }
		public sbyte* GetBoneName(int a0) { return NativeState.Str(NativeState.Of(Self(), "CTVActor").GetAt("BoneName", a0)); }
		public int GetBoneParent(int a0) { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").GetAt("BoneParent", a0)); }
		public int GetCurrentAnimation() { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("CurrentAnimation")); }
		public CTVMesh* GetDeformedMesh() { return (CTVMesh*)NativeState.Of(Self(), "CTVActor").GetObj("DeformedMesh", "CTVMesh"); }
		public int GetEntityIndex() { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("EntityIndex")); }
		public int GetGroupByName(sbyte* a0) { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("GroupByName", NativeState.S(a0))); }
		public int GetGroupCount() { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("GroupCount")); }
		public bool GetGroupEnable(int a0) { return NativeState.To<bool>(NativeState.Of(Self(), "CTVActor").Get("Group", a0)); }
		public sbyte* GetGroupName(int a0) { return NativeState.Str(NativeState.Of(Self(), "CTVActor").Get("GroupName", a0)); }
		public float GetKeyFrame() { return NativeState.To<float>(NativeState.Of(Self(), "CTVActor").Get("KeyFrame")); }
		public int GetMaterial(int a0) { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("Material", a0)); }
		public sbyte* GetName() { return NativeState.Str(NativeState.Of(Self(), "CTVActor").Get("Name")); }
		public float GetPathCurrentNode() { return NativeState.To<float>(NativeState.Of(Self(), "CTVActor").Get("PathCurrentNode")); }
		public CTVShader* GetShader(int a0) { return (CTVShader*)NativeState.Ptr(NativeState.Of(Self(), "CTVActor").Get("Shader", a0), null); }
		public sbyte* GetTag() { return NativeState.Str(NativeState.Of(Self(), "CTVActor").Get("Tag")); }
		public int GetTexture(int a0) { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("Texture", a0)); }
		public int GetTextureEx(int a0, int a1) { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("TextureEx", a0, a1)); }
		public int GetTriangleCount() { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("TriangleCount")); }
		public int GetUserData() { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("UserData")); }
		public int GetVertexCount() { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("VertexCount")); }
		public bool ImportAnimations(sbyte* a0, bool a1, bool a2) { if (!NativeState.Of(Self(), "CTVActor").LoadFrom(NativeState.S(a0))) return false; return true; }
		public void InvertNormals() { NativeState.Of(Self(), "CTVActor").Call("InvertNormals"); }
		public bool IsAnimationFinished() { return NativeState.To<bool>(NativeState.Of(Self(), "CTVActor").Get("AnimationFinished")); }
		public bool IsBlendedAnimationFinished(int a0) { return NativeState.To<bool>(NativeState.Of(Self(), "CTVActor").Get("BlendedAnimationFinished", a0)); }
		public bool IsBoneEnabled(int a0) { return NativeState.To<bool>(NativeState.Of(Self(), "CTVActor").GetAt("Bone", a0)); }
		public bool IsEnabled() { return NativeState.To<bool>(NativeState.Of(Self(), "CTVActor").Get("Enabled")); }
		public bool IsVisible() { return NativeState.To<bool>(NativeState.Of(Self(), "CTVActor").Get("Visible")); }
		public bool Load(sbyte* a0, bool a1, bool a2) { if (!NativeState.Of(Self(), "CTVActor").LoadFrom(NativeState.S(a0))) return false; return true; }
		public bool LoadTVA(sbyte* a0, bool a1, bool a2) { if (!NativeState.Of(Self(), "CTVActor").LoadFrom(NativeState.S(a0))) return false; return true; }
		public bool LoadXFile(sbyte* a0, bool a1, bool a2) { if (!NativeState.Of(Self(), "CTVActor").LoadFrom(NativeState.S(a0))) return false; return true; }
		public void MorphTarget_Enable(bool a0, bool a1) { NativeState.Of(Self(), "CTVActor").Set("MorphTarget_", a0, a1); }
		public int MorphTarget_GetCount() { return NativeState.To<int>(NativeState.Of(Self(), "CTVActor").Get("MorphTarget_Count")); }
		public sbyte* MorphTarget_GetName(int a0) { return NativeState.Str(NativeState.Of(Self(), "CTVActor").Get("MorphTarget_Name", a0)); }
		public float MorphTarget_GetWeight(int a0) { return NativeState.To<float>(NativeState.Of(Self(), "CTVActor").Get("MorphTarget_Weight", a0)); }
		public void MorphTarget_SetWeight(int a0, float a1) { NativeState.Of(Self(), "CTVActor").Set("MorphTarget_Weight", a0, a1); }
		public void MorphTarget_SetWeightByName(sbyte* a0, float a1) { NativeState.Of(Self(), "CTVActor").Set("MorphTarget_WeightByName", NativeState.S(a0), a1); }
		public void MorphTargetCompiler_AddMorphTargetMesh(sbyte* a0, CTVMesh* a1, bool a2) { NativeState.Of(Self(), "CTVActor").Call("MorphTargetCompiler_AddMorphTargetMesh", NativeState.S(a0), (System.IntPtr)a1, a2); }
		public void MorphTargetCompiler_Clear() { NativeState.Of(Self(), "CTVActor").Call("MorphTargetCompiler_Clear"); }
		public void MorphTargetCompiler_Compile() { NativeState.Of(Self(), "CTVActor").Call("MorphTargetCompiler_Compile"); }
		public void MorphTargetCompiler_DeleteMorphTargetMesh(sbyte* a0) { NativeState.Of(Self(), "CTVActor").Call("MorphTargetCompiler_DeleteMorphTargetMesh", NativeState.S(a0)); }
		public void MoveRelative(float a0, float a1, float a2) { NativeState.Of(Self(), "CTVActor").Call("MoveRelative", a0, a1, a2); }
		public void OptimizeAnimations() { NativeState.Of(Self(), "CTVActor").Call("OptimizeAnimations"); }
		public void PauseAnimation() { NativeState.Of(Self(), "CTVActor").Call("PauseAnimation"); }
		public void PauseBlendedAnimation(int a0) { NativeState.Of(Self(), "CTVActor").Call("PauseBlendedAnimation", a0); }
		public void PlayAnimation(float a0) { NativeState.Of(Self(), "CTVActor").Call("PlayAnimation", a0); }
		public void PlayBlendedAnimation(float a0, int a1) { NativeState.Of(Self(), "CTVActor").Call("PlayBlendedAnimation", a0, a1); }
		public void RenameAnimation(int a0, sbyte* a1) { NativeState.Of(Self(), "CTVActor").Call("RenameAnimation", a0, NativeState.S(a1)); }
		public void Render(bool a0) { NativeState.Of(Self(), "CTVActor").Call("Render", a0); }
		public void ResetPath(float a0) { NativeState.Of(Self(), "CTVActor").Call("ResetPath", a0); }
		public void ResetTime() { NativeState.Of(Self(), "CTVActor").Call("ResetTime"); }
		public void RotateX(float a0, bool a1) { NativeState.Of(Self(), "CTVActor").Call("RotateX", a0, a1); }
		public void RotateY(float a0, bool a1) { NativeState.Of(Self(), "CTVActor").Call("RotateY", a0, a1); }
		public void RotateZ(float a0, bool a1) { NativeState.Of(Self(), "CTVActor").Call("RotateZ", a0, a1); }
		public bool SaveTVA(sbyte* a0) { bool ok = NativeState.Of(Self(), "CTVActor").SaveTo(NativeState.S(a0)); return ok; }
		public void SetActorMode(cCONST_TV_ACTORMODE a0) { NativeState.Of(Self(), "CTVActor").Set("ActorMode", a0); }
		public void SetAlphaTest(bool a0, int a1, bool a2) { NativeState.Of(Self(), "CTVActor").Set("AlphaTest", a0, a1, a2); }
		public void SetAnimation(sbyte* a0) { NativeState.Of(Self(), "CTVActor").Set("Animation", NativeState.S(a0)); }
		public void SetAnimationID(int a0) { NativeState.Of(Self(), "CTVActor").Set("AnimationID", a0); }
		public void SetAnimationLoop(bool a0) { NativeState.Of(Self(), "CTVActor").Set("AnimationLoop", a0); }
		public void SetAnimationRange(int a0, float a1, float a2) { NativeState.Of(Self(), "CTVActor").Set("AnimationRange", a0, a1, a2); }
		public void SetAnimationRangeInfo(int a0, int a1, float a2, float a3) { NativeState.Of(Self(), "CTVActor").SetAt("AnimationRangeInfo", a0, a1, a2, a3); }
		public void SetAttachMode(bool a0, bool a1) { NativeState.Of(Self(), "CTVActor").Set("AttachMode", a0, a1); }
		public void SetBlendedAnimationByName(sbyte* a0, float a1, int a2) { NativeState.Of(Self(), "CTVActor").Set("BlendedAnimationByName", NativeState.S(a0), a1, a2); }
		public void SetBlendedAnimationID(int a0, float a1, int a2) { NativeState.Of(Self(), "CTVActor").SetAt("BlendedAnimationID", a0, a1, a2); }
		public void SetBlendedAnimationKeyFrame(float a0, int a1) { NativeState.Of(Self(), "CTVActor").Set("BlendedAnimationKeyFrame", a0, a1); }
		public void SetBlendedAnimationLoop(bool a0, int a1) { NativeState.Of(Self(), "CTVActor").Set("BlendedAnimationLoop", a0, a1); }
		public void SetBlendedAnimationWeight(float a0, int a1) { NativeState.Of(Self(), "CTVActor").Set("BlendedAnimationWeight", a0, a1); }
		public void SetBlendingMode(cCONST_TV_BLENDINGMODE a0) { NativeState.Of(Self(), "CTVActor").Set("BlendingMode", a0); }
		public void SetBlendingModeEx(cCONST_TV_BLENDEX a0, cCONST_TV_BLENDEX a1) { NativeState.Of(Self(), "CTVActor").Set("BlendingModeEx", a0, a1); }
		public void SetBoneEnable(int a0, bool a1) { NativeState.Of(Self(), "CTVActor").SetAt("Bone", a0, a1); }
		public void SetBoneRotation(int a0, float a1, float a2, float a3, bool a4) { NativeState.Of(Self(), "CTVActor").SetAt("BoneRotation", a0, a1, a2, a3, a4); }
		public void SetBoneScale(int a0, float a1, float a2, float a3) { NativeState.Of(Self(), "CTVActor").SetAt("BoneScale", a0, a1, a2, a3); }
		public void SetBoneTranslation(int a0, float a1, float a2, float a3, bool a4) { NativeState.Of(Self(), "CTVActor").SetAt("BoneTranslation", a0, a1, a2, a3, a4); }
		public void SetClamp(bool a0) { NativeState.Of(Self(), "CTVActor").Set("Clamp", a0); }
		public void SetCollisionEnable(bool a0, int a1, cCONST_TV_TESTTYPE a2) { NativeState.Of(Self(), "CTVActor").Set("Collision", a0, a1, a2); }
		public void SetColor(int a0, bool a1) { NativeState.Of(Self(), "CTVActor").Set("Color", a0, a1); }
		public void SetCullMode(cCONST_TV_CULLING a0) { NativeState.Of(Self(), "CTVActor").Set("CullMode", a0); }
		public void SetCustomAnimation(float a0, float a1) { NativeState.Of(Self(), "CTVActor").Set("CustomAnimation", a0, a1); }
		public void SetCustomLights(bool a0, int a1, int a2) { NativeState.Of(Self(), "CTVActor").Set("CustomLights", a0, a1, a2); }
		public void SetGroupEnable(int a0, bool a1) { NativeState.Of(Self(), "CTVActor").Set("Group", a0, a1); }
		public void SetGroupName(int a0, sbyte* a1) { NativeState.Of(Self(), "CTVActor").Set("GroupName", a0, NativeState.S(a1)); }
		public void SetKeyFrame(float a0) { NativeState.Of(Self(), "CTVActor").Set("KeyFrame", a0); }
		public void SetLightingMode(cCONST_TV_LIGHTINGMODE a0, int a1, int a2) { NativeState.Of(Self(), "CTVActor").Set("LightingMode", a0, a1, a2); }
		public void SetMaterial(int a0, int a1) { NativeState.Of(Self(), "CTVActor").Set("Material", a0, a1); }
		public void SetMaxUpdateFrequency(bool a0, int a1) { NativeState.Of(Self(), "CTVActor").Set("MaxUpdateFrequency", a0, a1); }
		public void SetName(sbyte* a0) { NativeState.Of(Self(), "CTVActor").Set("Name", NativeState.S(a0)); }
		public void SetOverlay(bool a0) { NativeState.Of(Self(), "CTVActor").Set("Overlay", a0); }
		public void SetParent(cCONST_TV_NODETYPE a0, int a1, int a2) { NativeState.Of(Self(), "CTVActor").Set("Parent", a0, a1, a2); }
		public void SetParentEx(cCONST_TV_NODETYPE a0, int a1, int a2, float a3, float a4, float a5, float a6, float a7, float a8, bool a9) { NativeState.Of(Self(), "CTVActor").Set("ParentEx", a0, a1, a2, a3, a4, a5, a6, a7, a8, a9); }
		public void SetPath(CTVPath* a0, bool a1) { NativeState.Of(Self(), "CTVActor").Set("Path", (System.IntPtr)a0, a1); }
		public void SetPathSpeed(float a0, bool a1) { NativeState.Of(Self(), "CTVActor").Set("PathSpeed", a0, a1); }
		public void SetPosition(float a0, float a1, float a2) { NativeState.Of(Self(), "CTVActor").Set("Position", a0, a1, a2); }
		public void SetRotation(float a0, float a1, float a2) { NativeState.Of(Self(), "CTVActor").Set("Rotation", a0, a1, a2); }
		public void SetScale(float a0, float a1, float a2) { NativeState.Of(Self(), "CTVActor").Set("Scale", a0, a1, a2); }
		public void SetShader(CTVShader* a0) { NativeState.Of(Self(), "CTVActor").Set("Shader", (System.IntPtr)a0); }
		public void SetShaderEx(CTVShader* a0, bool a1, int a2) { NativeState.Of(Self(), "CTVActor").Set("ShaderEx", (System.IntPtr)a0, a1, a2); }
		public void SetShadowCast(bool a0, bool a1, bool a2) { NativeState.Of(Self(), "CTVActor").Set("ShadowCast", a0, a1, a2); }
		public void SetTag(sbyte* a0) { NativeState.Of(Self(), "CTVActor").Set("Tag", NativeState.S(a0)); }
		public void SetTangentParameters(float a0, float a1, bool a2) { NativeState.Of(Self(), "CTVActor").Set("TangentParameters", a0, a1, a2); }
		public void SetTexture(int a0, int a1) { NativeState.Of(Self(), "CTVActor").Set("Texture", a0, a1); }
		public void SetTextureEx(int a0, int a1, int a2) { NativeState.Of(Self(), "CTVActor").Set("TextureEx", a0, a1, a2); }
		public void SetUserData(int a0) { NativeState.Of(Self(), "CTVActor").Set("UserData", a0); }
		public void ShowBoundingBox(bool a0, int a1, bool a2) { NativeState.Of(Self(), "CTVActor").Call("ShowBoundingBox", a0, a1, a2); }
		public void StopAnimation() { NativeState.Of(Self(), "CTVActor").Call("StopAnimation"); }
		public void StopBlendedAnimation(int a0) { NativeState.Of(Self(), "CTVActor").Call("StopBlendedAnimation", a0); }
		public void Update() { NativeState.Of(Self(), "CTVActor").Call("Update"); }
		public void UpdateEx(float a0) { NativeState.Of(Self(), "CTVActor").Call("UpdateEx", a0); }
		public void WeldVertices(float a0, float a1, float a2) { NativeState.Of(Self(), "CTVActor").Call("WeldVertices", a0, a1, a2); }
	}
	public unsafe partial struct CTVAI
	{
		public void AddNodeLink(int a0, int a1) { NativeState.Of(Self(), "CTVAI").Call("AddNodeLink", a0, a1); }
		public void CreateNodeGraph(bool a0) { NativeState.Of(Self(), "CTVAI").Call("CreateNodeGraph", a0); }
		public static void Delete(CTVAI* a0) { NativeState.Forget(a0); Module1.delete(a0); }
		public void Destroy() { NativeState.Forget(Self()); }
		public void EnableNode(int a0, bool a1) { NativeState.Of(Self(), "CTVAI").SetAt("Node", a0, a1); }
		public float GetNodeWeight(int a0) { return NativeState.To<float>(NativeState.Of(Self(), "CTVAI").GetAt("NodeWeight", a0)); }
		public sbyte* GetTag() { return NativeState.Str(NativeState.Of(Self(), "CTVAI").Get("Tag")); }
		public int GetUserData() { return NativeState.To<int>(NativeState.Of(Self(), "CTVAI").Get("UserData")); }
		public bool Load(sbyte* a0) { if (!NativeState.Of(Self(), "CTVAI").LoadFrom(NativeState.S(a0))) return false; return true; }
		public void RemoveNode(int a0) { NativeState.Of(Self(), "CTVAI").Remove(a0); }
		public void RemoveNodeLink(int a0, int a1) { NativeState.Of(Self(), "CTVAI").Call("RemoveNodeLink", a0, a1); }
		public bool Save(sbyte* a0) { bool ok = NativeState.Of(Self(), "CTVAI").SaveTo(NativeState.S(a0)); return ok; }
		public void SetGridParameters(bool a0) { NativeState.Of(Self(), "CTVAI").Set("GridParameters", a0); }
		public void SetNodePosition(int a0, float a1, float a2, float a3) { NativeState.Of(Self(), "CTVAI").SetAt("NodePosition", a0, a1, a2, a3); }
		public void SetNodeSystemParameters(float a0, float a1) { NativeState.Of(Self(), "CTVAI").Set("NodeSystemParameters", a0, a1); }
		public void SetNodeWeight(int a0, float a1) { NativeState.Of(Self(), "CTVAI").SetAt("NodeWeight", a0, a1); }
		public void SetTag(sbyte* a0) { NativeState.Of(Self(), "CTVAI").Set("Tag", NativeState.S(a0)); }
		public void SetUserData(int a0) { NativeState.Of(Self(), "CTVAI").Set("UserData", a0); }
	}
	public unsafe partial struct CTVLandscape
	{
		public void AddSplattingTexture(int a0, float a1, float a2, float a3, float a4, float a5) { NativeState.Of(Self(), "CTVLandscape").Call("AddSplattingTexture", a0, a1, a2, a3, a4, a5); }
		public void ClearAllSplattingLayers(int a0) { NativeState.Of(Self(), "CTVLandscape").Call("ClearAllSplattingLayers", a0); }
		public void ComputeNormals(bool a0) { NativeState.Of(Self(), "CTVLandscape").Call("ComputeNormals", a0); }
		public void DeleteAll() { int n = NativeState.Of(Self(), "CTVLandscape").Count(); NativeState.Of(Self(), "CTVLandscape").Items.Clear(); }
		public void Destroy() { NativeState.Forget(Self()); }
		public void Enable(bool a0) { NativeState.Of(Self(), "CTVLandscape").Set("Enabled", a0); }
		public void EnableLOD(bool a0, float a1, cCONST_TV_LANDSCAPE_PRECISION a2, float a3, bool a4) { NativeState.Of(Self(), "CTVLandscape").Set("LOD", a0, a1, a2, a3, a4); }
		public void EnableTerrainHoles(bool a0) { NativeState.Of(Self(), "CTVLandscape").Set("TerrainHoles", a0); }
		public void ExpandSplattingTexture(int a0, int a1, int a2, int a3, int a4, int a5) { NativeState.Of(Self(), "CTVLandscape").Call("ExpandSplattingTexture", a0, a1, a2, a3, a4, a5); }
		public void ExpandSplattingTextureEx(int a0, int a1, int a2, int a3, int a4, int a5, float a6, float a7, float a8, float a9) { NativeState.Of(Self(), "CTVLandscape").Call("ExpandSplattingTextureEx", a0, a1, a2, a3, a4, a5, a6, a7, a8, a9); }
		public void ExpandTexture(int a0, int a1, int a2, int a3, int a4, bool a5) { NativeState.Of(Self(), "CTVLandscape").Call("ExpandTexture", a0, a1, a2, a3, a4, a5); }
		public void FixSeams(CTVLandscape* a0) { NativeState.Of(Self(), "CTVLandscape").Call("FixSeams", (System.IntPtr)a0); }
		public void FlushHeightChanges(bool a0, bool a1) { NativeState.Of(Self(), "CTVLandscape").Call("FlushHeightChanges", a0, a1); }
		public bool GenerateTerrain(sbyte* a0, cCONST_TV_LANDSCAPE_PRECISION a1, int a2, int a3, float a4, float a5, float a6, bool a7) { return NativeState.To<bool>(NativeState.Of(Self(), "CTVLandscape").Get("GenerateTerrain", NativeState.S(a0), a1, a2, a3, a4, a5, a6, a7)); }
		public int GetChunkID(int a0, int a1) { return NativeState.To<int>(NativeState.Of(Self(), "CTVLandscape").Get("ChunkID", a0, a1)); }
		public int GetIndex() { return NativeState.To<int>(NativeState.Of(Self(), "CTVLandscape").Get("Index")); }
		public int GetMaterial(int a0) { return NativeState.To<int>(NativeState.Of(Self(), "CTVLandscape").GetAt("Material", a0)); }
		public sbyte* GetName() { return NativeState.Str(NativeState.Of(Self(), "CTVLandscape").Get("Name")); }
		public cCONST_TV_LANDSCAPE_PRECISION GetPrecision() { return (cCONST_TV_LANDSCAPE_PRECISION)NativeState.To<int>(NativeState.Of(Self(), "CTVLandscape").Get("Precision")); }
		public bool GetProgressiveLOD() { return NativeState.To<bool>(NativeState.Of(Self(), "CTVLandscape").Get("ProgressiveLOD")); }
		public CTVShader* GetShader() { return (CTVShader*)NativeState.Of(Self(), "CTVLandscape").GetObj("Shader", "CTVShader"); }
		public float GetSlope(float a0, float a1, float a2, float a3) { return NativeState.To<float>(NativeState.Of(Self(), "CTVLandscape").Get("Slope", a0, a1, a2, a3)); }
		public float GetSlopeAngle(float a0, float a1, float a2, float a3) { return NativeState.To<float>(NativeState.Of(Self(), "CTVLandscape").Get("SlopeAngle", a0, a1, a2, a3)); }
		public sbyte* GetTag() { return NativeState.Str(NativeState.Of(Self(), "CTVLandscape").Get("Tag")); }
		public cCONST_TV_LANDSCAPE_HOLETYPE GetTerrainHole(int a0, int a1) { return (cCONST_TV_LANDSCAPE_HOLETYPE)NativeState.To<int>(NativeState.Of(Self(), "CTVLandscape").GetAt("TerrainHole" + a0, a1)); }
		public int GetTexture(int a0) { return NativeState.To<int>(NativeState.Of(Self(), "CTVLandscape").GetAtOrAll("Texture", a0) ?? -1); }
		public int GetTextureEx(int a0, int a1) { return NativeState.To<int>(NativeState.Of(Self(), "CTVLandscape").GetAtOrAll("TextureEx" + a0, a1) ?? -1); }
		public int GetUserData() { return NativeState.To<int>(NativeState.Of(Self(), "CTVLandscape").Get("UserData")); }
		public bool IsActive() { return NativeState.To<bool>(NativeState.Of(Self(), "CTVLandscape").Get("Active")); }
		public bool IsChunkVisible(int a0) { return NativeState.To<bool>(NativeState.Of(Self(), "CTVLandscape").GetAt("ChunkVisible", a0)); }
		public bool IsVisible() { return NativeState.To<bool>(NativeState.Of(Self(), "CTVLandscape").Get("Visible")); }
		public int LoadTerrainData(sbyte* a0) { if (!NativeState.Of(Self(), "CTVLandscape").LoadFrom(NativeState.S(a0))) return -1; return NativeState.To<int>(NativeState.Of(Self(), "CTVLandscape").Add("LoadTerrainData", NativeState.S(a0))); }
		public CTVCollisionResult* MousePick(int a0, int a1) { return (CTVCollisionResult*)NativeState.Ptr(NativeState.Of(Self(), "CTVLandscape").Get("MousePick", a0, a1), null); }
		public void OptimizeSplatting(bool a0, bool a1, int a2, int a3) { NativeState.Of(Self(), "CTVLandscape").Call("OptimizeSplatting", a0, a1, a2, a3); }
		public void release() { NativeState.Forget(Self()); Module1.delete(Self()); }
		public void RemoveAllSplattingTextures() { int n = NativeState.Of(Self(), "CTVLandscape").Count(); NativeState.Of(Self(), "CTVLandscape").Items.Clear(); }
		public void RemoveSplattingLayer(int a0, int a1) { NativeState.Of(Self(), "CTVLandscape").Call("RemoveSplattingLayer", a0, a1); }
		public void RemoveSplattingTexture(int a0) { NativeState.Of(Self(), "CTVLandscape").Call("RemoveSplattingTexture", a0); }
		public void Render() { NativeState.Of(Self(), "CTVLandscape").Call("Render"); }
		public void ReplaceSplattingAlpha(int a0, int a1) { NativeState.Of(Self(), "CTVLandscape").Call("ReplaceSplattingAlpha", a0, a1); }
		public void ReplaceSplattingTexture(int a0, int a1) { NativeState.Of(Self(), "CTVLandscape").Call("ReplaceSplattingTexture", a0, a1); }
		public int SaveTerrainData(sbyte* a0, cCONST_TV_LANDSAVE a1) { bool ok = NativeState.Of(Self(), "CTVLandscape").SaveTo(NativeState.S(a0)); return ok ? 1 : 0; }
		public void SetAffineLevel(cCONST_TV_LANDSCAPE_AFFINE a0) { NativeState.Of(Self(), "CTVLandscape").Set("AffineLevel", a0); }
		public void SetAlphaTest(bool a0, int a1, bool a2) { NativeState.Of(Self(), "CTVLandscape").Set("AlphaTest", a0, a1, a2); }
		public void SetBlendingMode(cCONST_TV_BLENDINGMODE a0) { NativeState.Of(Self(), "CTVLandscape").Set("BlendingMode", a0); }
		public void SetBlendingModeEx(cCONST_TV_BLENDEX a0, cCONST_TV_BLENDEX a1) { NativeState.Of(Self(), "CTVLandscape").Set("BlendingModeEx", a0, a1); }
		public void SetClamping(bool a0, int a1) { NativeState.Of(Self(), "CTVLandscape").Set("Clamping", a0, a1); }
		public void SetCollisionEnable(bool a0) { NativeState.Of(Self(), "CTVLandscape").Set("Collision", a0); }
		public void SetCullMode(cCONST_TV_CULLING a0) { NativeState.Of(Self(), "CTVLandscape").Set("CullMode", a0); }
		public void SetCustomLightmap(int a0, int a1) { NativeState.Of(Self(), "CTVLandscape").Set("CustomLightmap", a0, a1); }
		public void SetDetailMode(cCONST_TV_DETAILMAP_MODE a0) { NativeState.Of(Self(), "CTVLandscape").Set("DetailMode", a0); }
		public void SetDetailTexture(int a0, int a1) { NativeState.Of(Self(), "CTVLandscape").Set("DetailTexture", a0, a1); }
		public void SetDetailTextureScale(float a0, float a1, int a2) { NativeState.Of(Self(), "CTVLandscape").Set("DetailTextureScale", a0, a1, a2); }
		public bool SetHeightArrayEx(int a0, int a1, int a2, int a3, sbyte* a4) { NativeState.Of(Self(), "CTVLandscape").Set("HeightArrayEx", a0, a1, a2, a3, NativeState.S(a4)); return NativeState.To<bool>(NativeState.Of(Self(), "CTVLandscape").Get("HeightArrayEx")); }
		public void SetHeightmapMode(cCONST_TV_LANDSCAPE_HEIGHTMAP a0) { NativeState.Of(Self(), "CTVLandscape").Set("HeightmapMode", a0); }
		public void SetIndex(int a0) { NativeState.Of(Self(), "CTVLandscape").SetAt("Index", a0); }
		public void SetLightingMode(cCONST_TV_LIGHTINGMODE a0, int a1, int a2) { NativeState.Of(Self(), "CTVLandscape").Set("LightingMode", a0, a1, a2); }
		public void SetMaterial(int a0, int a1) { NativeState.Of(Self(), "CTVLandscape").SetAt("Material", a0, a1); }
		public void SetName(sbyte* a0) { NativeState.Of(Self(), "CTVLandscape").Set("Name", NativeState.S(a0)); }
		public void SetPagingSystem(bool a0, int a1) { NativeState.Of(Self(), "CTVLandscape").Set("PagingSystem", a0, a1); }
		public void SetProgressiveLOD(bool a0) { NativeState.Of(Self(), "CTVLandscape").Set("ProgressiveLOD", a0); }
		public void SetRotation(float a0, float a1, float a2) { NativeState.Of(Self(), "CTVLandscape").Set("Rotation", a0, a1, a2); }
		public void SetScale(float a0, float a1, float a2) { NativeState.Of(Self(), "CTVLandscape").Set("Scale", a0, a1, a2); }
		public void SetShader(CTVShader* a0) { NativeState.Of(Self(), "CTVLandscape").Set("Shader", (System.IntPtr)a0); }
		public void SetSplattingEnable(bool a0, int a1, float a2) { NativeState.Of(Self(), "CTVLandscape").Set("Splatting", a0, a1, a2); }
		public void SetSplattingMode(bool a0, bool a1) { NativeState.Of(Self(), "CTVLandscape").Set("SplattingMode", a0, a1); }
		public void SetSplattingTexture(int a0, int a1, int a2) { NativeState.Of(Self(), "CTVLandscape").Set("SplattingTexture", a0, a1, a2); }
		public void SetTag(sbyte* a0) { NativeState.Of(Self(), "CTVLandscape").Set("Tag", NativeState.S(a0)); }
		public void SetTerrainChunkEnable(int a0, int a1, bool a2) { NativeState.Of(Self(), "CTVLandscape").Set("TerrainChunk", a0, a1, a2); }
		public void SetTerrainHole(int a0, int a1, cCONST_TV_LANDSCAPE_HOLETYPE a2) { NativeState.Of(Self(), "CTVLandscape").SetAt("TerrainHole" + a0, a1, a2); }
		public void SetTexture(int a0, int a1) { NativeState.Of(Self(), "CTVLandscape").SetAt("Texture", a1, a0); }
		public void SetTextureEx(int a0, int a1, int a2) { NativeState.Of(Self(), "CTVLandscape").SetAt("TextureEx" + a0, a2, a1); }
		public void SetTextureScale(float a0, float a1, int a2) { NativeState.Of(Self(), "CTVLandscape").Set("TextureScale", a0, a1, a2); }
		public void SetUserData(int a0) { NativeState.Of(Self(), "CTVLandscape").Set("UserData", a0); }
		public int TexGen_AddLayer(sbyte* a0, int a1, int a2, float a3, float a4, float a5, float a6, float a7, float a8) { return NativeState.To<int>(NativeState.Of(Self(), "CTVLandscape").Add("TexGen_AddLayer", NativeState.S(a0), a1, a2, a3, a4, a5, a6, a7, a8)); }
		public void TexGen_ClearLayers() { NativeState.Of(Self(), "CTVLandscape").Call("TexGen_ClearLayers"); }
		public void TexGen_DeleteLayer(int a0) { NativeState.Of(Self(), "CTVLandscape").Call("TexGen_DeleteLayer", a0); }
		public void TexGen_Generate(sbyte* a0, sbyte* a1, cCONST_TV_TEXGENRESOLUTION a2) { NativeState.Of(Self(), "CTVLandscape").Call("TexGen_Generate", NativeState.S(a0), NativeState.S(a1), a2); }
		public int TexGen_GetCount() { return NativeState.To<int>(NativeState.Of(Self(), "CTVLandscape").Get("TexGen_Count")); }
		public sbyte* TexGen_GetLayerSource(int a0) { return NativeState.Str(NativeState.Of(Self(), "CTVLandscape").Get("TexGen_LayerSource", a0)); }
	}
	public unsafe partial struct CTVMiniMesh
	{
		public void ComputeBoundings() { NativeState.Of(Self(), "CTVMiniMesh").Call("ComputeBoundings"); }
		public int CreateBillboard(float a0, float a1, bool a2) { return NativeState.To<int>(NativeState.Of(Self(), "CTVMiniMesh").Add("CreateBillboard", a0, a1, a2)); }
		public int CreateFromMesh(CTVMesh* a0, bool a1) { return NativeState.To<int>(NativeState.Of(Self(), "CTVMiniMesh").Add("CreateFromMesh", (System.IntPtr)a0, a1)); }
		public static void Delete(CTVMiniMesh* a0) { NativeState.Forget(a0); Module1.delete(a0); }
		public void Destroy() { NativeState.Forget(Self()); }
		public CTVMiniMesh* Duplicate(sbyte* a0) { return (CTVMiniMesh*)NativeState.Of(Self(), "CTVMiniMesh").Make("Duplicate", "CTVMiniMesh", NativeState.S(a0)); }
		public void Enable(bool a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("Enabled", a0); }
		public void EnableFrustumCulling(bool a0, bool a1, bool a2) { NativeState.Of(Self(), "CTVMiniMesh").Set("FrustumCulling", a0, a1, a2); }
		public void EnableHardwareInstancing(bool a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("HardwareInstancing", a0); }
		public void EnableMiniMesh(int a0, bool a1) { NativeState.Of(Self(), "CTVMiniMesh").SetAt("MiniMesh", a0, a1); }
		public int GetColor(int a0) { return NativeState.To<int>(NativeState.Of(Self(), "CTVMiniMesh").GetAtOrAll("Color", a0)); }
		public void GetFadeOptions(void* a0, void* a1, void* a2, void* a3) { NativeState.Of(Self(), "CTVMiniMesh").Call("GetFadeOptions", (System.IntPtr)a0, (System.IntPtr)a1, (System.IntPtr)a2, (System.IntPtr)a3); }
		public int GetFirstDisabledMinimesh() { return NativeState.To<int>(NativeState.Of(Self(), "CTVMiniMesh").Get("FirstDisabledMinimesh")); }
		public int GetItemTriangleCount() { return NativeState.To<int>(NativeState.Of(Self(), "CTVMiniMesh").Get("ItemTriangleCount")); }
		public int GetItemVertexCount() { return NativeState.To<int>(NativeState.Of(Self(), "CTVMiniMesh").Get("ItemVertexCount")); }
		public int GetMaterial() { return NativeState.To<int>(NativeState.Of(Self(), "CTVMiniMesh").Get("Material")); }
		public int GetMaxMeshCount(bool a0) { return NativeState.To<int>(NativeState.Of(Self(), "CTVMiniMesh").Get("MaxMeshCount", a0)); }
		public sbyte* GetName() { return NativeState.Str(NativeState.Of(Self(), "CTVMiniMesh").Get("Name")); }
		public CTVShader* GetShader() { return (CTVShader*)NativeState.Of(Self(), "CTVMiniMesh").GetObj("Shader", "CTVShader"); }
		public sbyte* GetTag() { return NativeState.Str(NativeState.Of(Self(), "CTVMiniMesh").Get("Tag")); }
		public int GetTexture() { return NativeState.To<int>(NativeState.Of(Self(), "CTVMiniMesh").Get("Texture")); }
		public int GetUserData() { return NativeState.To<int>(NativeState.Of(Self(), "CTVMiniMesh").Get("UserData")); }
		public bool IsMiniMeshEnabled(int a0) { return NativeState.To<bool>(NativeState.Of(Self(), "CTVMiniMesh").Get("MiniMesh", a0)); }
		public void Render() { NativeState.Of(Self(), "CTVMiniMesh").Call("Render"); }
		public void SetAlphaSort(bool a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("AlphaSort", a0); }
		public void SetAlphaTest(bool a0, int a1, bool a2) { NativeState.Of(Self(), "CTVMiniMesh").Set("AlphaTest", a0, a1, a2); }
		public void SetAlphaToCoverage(bool a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("AlphaToCoverage", a0); }
		public void SetBlendingMode(cCONST_TV_BLENDINGMODE a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("BlendingMode", a0); }
		public void SetClamping(bool a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("Clamping", a0); }
		public void SetColor(int a0, int a1) { NativeState.Of(Self(), "CTVMiniMesh").SetAt("Color", a1, a0); }
		public void SetColorMode(bool a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("ColorMode", a0); }
		public void SetCullMode(cCONST_TV_CULLING a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("CullMode", a0); }
		public void SetFadeOptions(bool a0, float a1, float a2, float a3) { NativeState.Of(Self(), "CTVMiniMesh").Set("FadeOptions", a0, a1, a2, a3); }
		public void SetGlobalPosition(float a0, float a1, float a2) { NativeState.Of(Self(), "CTVMiniMesh").Set("GlobalPosition", a0, a1, a2); }
		public void SetMaterial(int a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("Material", a0); }
		public void SetMaxMeshCount(int a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("MaxMeshCount", a0); }
		public void SetName(sbyte* a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("Name", NativeState.S(a0)); }
		public void SetPosition(float a0, float a1, float a2, int a3) { NativeState.Of(Self(), "CTVMiniMesh").Set("Position", a0, a1, a2, a3); }
		public void SetRotation(float a0, float a1, float a2, int a3) { NativeState.Of(Self(), "CTVMiniMesh").Set("Rotation", a0, a1, a2, a3); }
		public void SetRotationMode(cCONST_TV_BILLBOARDTYPE a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("RotationMode", a0); }
		public void SetScale(float a0, float a1, float a2, int a3) { NativeState.Of(Self(), "CTVMiniMesh").Set("Scale", a0, a1, a2, a3); }
		public void SetShader(CTVShader* a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("Shader", (System.IntPtr)a0); }
		public void SetTag(sbyte* a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("Tag", NativeState.S(a0)); }
		public void SetTexture(int a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("Texture", a0); }
		public void SetTextureEx(int a0, int a1) { NativeState.Of(Self(), "CTVMiniMesh").Set("TextureEx", a0, a1); }
		public void SetUserData(int a0) { NativeState.Of(Self(), "CTVMiniMesh").Set("UserData", a0); }
		public void Sort(CTVCamera* a0, bool a1) { NativeState.Of(Self(), "CTVMiniMesh").Call("Sort", (System.IntPtr)a0, a1); }
	}
	internal static unsafe partial class CTVNodeFuncWrapper
	{
		internal static void AttachTo(CTVNode* a0, CONST_TV_NODETYPE a1, int a2, int a3, bool a4) { NativeState.Of(a0, "CTVNode").Call("AttachTo", a1, a2, a3, a4); }
		internal static int GetIndex(CTVNode* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVNode").Get("Index")); }
		internal static sbyte* GetTag(CTVNode* a0) { return NativeState.Str(NativeState.Of(a0, "CTVNode").Get("Tag")); }
		internal static int GetUserData(CTVNode* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVNode").Get("UserData")); }
		internal static void MoveRelative(CTVNode* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVNode").Call("MoveRelative", a1, a2, a3); }
		internal static void RotateX(CTVNode* a0, float a1, bool a2) { NativeState.Of(a0, "CTVNode").Call("RotateX", a1, a2); }
		internal static void RotateY(CTVNode* a0, float a1, bool a2) { NativeState.Of(a0, "CTVNode").Call("RotateY", a1, a2); }
		internal static void RotateZ(CTVNode* a0, float a1, bool a2) { NativeState.Of(a0, "CTVNode").Call("RotateZ", a1, a2); }
		internal static void SetIndex(CTVNode* a0, int a1) { NativeState.Of(a0, "CTVNode").SetAt("Index", a1); }
		internal static void SetParent(CTVNode* a0, CONST_TV_NODETYPE a1, int a2, int a3) { NativeState.Of(a0, "CTVNode").Set("Parent", a1, a2, a3); }
		internal static void SetParentEx(CTVNode* a0, CONST_TV_NODETYPE a1, int a2, int a3, float a4, float a5, float a6, float a7, float a8, float a9) { NativeState.Of(a0, "CTVNode").Set("ParentEx", a1, a2, a3, a4, a5, a6, a7, a8, a9); }
		internal static void SetPosition(CTVNode* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVNode").Set("Position", a1, a2, a3); }
		internal static void SetRotation(CTVNode* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVNode").Set("Rotation", a1, a2, a3); }
		internal static void SetScale(CTVNode* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVNode").Set("Scale", a1, a2, a3); }
		internal static void SetTag(CTVNode* a0, sbyte* a1) { NativeState.Of(a0, "CTVNode").Set("Tag", NativeState.S(a1)); }
		internal static void SetUserData(CTVNode* a0, int a1) { NativeState.Of(a0, "CTVNode").Set("UserData", a1); }
		internal static void TV_DELETE(CTVNode* a0) { NativeState.Forget(a0); Module1.delete(a0); }
	}
	internal static unsafe partial class CTVRenderSurfaceFuncWrapper
	{
		internal static bool BltFromMainBuffer(CTVRenderSurface* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVRenderSurface").Get("BltFromMainBuffer")); }
		internal static bool BltFromRenderSurface(CTVRenderSurface* a0, CTVRenderSurface* a1) { return NativeState.To<bool>(NativeState.Of(a0, "CTVRenderSurface").Get("BltFromRenderSurface", (System.IntPtr)a1)); }
		internal static int CreateStaticCubeMapFromRenderSurface(CTVRenderSurface* a0, int a1, sbyte* a2, bool a3) { return NativeState.To<int>(NativeState.Of(a0, "CTVRenderSurface").Add("CreateStaticCubeMapFromRenderSurface", a1, NativeState.S(a2), a3)); }
		internal static int CreateStaticTextureFromRenderSurface(CTVRenderSurface* a0, int a1, int a2, int a3, sbyte* a4, bool a5) { return NativeState.To<int>(NativeState.Of(a0, "CTVRenderSurface").Add("CreateStaticTextureFromRenderSurface", a1, a2, a3, NativeState.S(a4), a5)); }
		internal static void Destroy(CTVRenderSurface* a0) { NativeState.Forget(a0); }
		internal static bool EndCubeRender(CTVRenderSurface* a0, int a1) { return NativeState.To<bool>(NativeState.Of(a0, "CTVRenderSurface").Get("EndCubeRender", a1)); }
		internal static bool EndRender(CTVRenderSurface* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVRenderSurface").Get("EndRender")); }
		internal static CTVCamera* GetCamera(CTVRenderSurface* a0) { return (CTVCamera*)NativeState.Of(a0, "CTVRenderSurface").GetObj("Camera", "CTVCamera"); }
		internal static int GetDepthTexture(CTVRenderSurface* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVRenderSurface").Get("DepthTexture")); }
		internal static int GetHeight(CTVRenderSurface* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVRenderSurface").Get("Height")); }
		internal static int GetIndex(CTVRenderSurface* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVRenderSurface").Get("Index")); }
		internal static int GetTexture(CTVRenderSurface* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVRenderSurface").Get("Texture")); }
		internal static int GetTextureEx(CTVRenderSurface* a0, int a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVRenderSurface").GetAt("TextureEx", a1)); }
		internal static int GetWidth(CTVRenderSurface* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVRenderSurface").Get("Width")); }
		internal static void SaveTexture(CTVRenderSurface* a0, sbyte* a1, int a2) { bool ok = NativeState.Of(a0, "CTVRenderSurface").SaveTo(NativeState.S(a1)); }
		internal static void SetBackgroundColor(CTVRenderSurface* a0, int a1) { NativeState.Of(a0, "CTVRenderSurface").Set("BackgroundColor", a1); }
		internal static void SetCamera(CTVRenderSurface* a0, float a1, float a2, float a3, float a4, float a5, float a6) { NativeState.Of(a0, "CTVRenderSurface").Set("Camera", a1, a2, a3, a4, a5, a6); }
		internal static void SetDepthBufferClear(CTVRenderSurface* a0, bool a1) { NativeState.Of(a0, "CTVRenderSurface").Set("DepthBufferClear", a1); }
		internal static void SetDepthBufferMode(CTVRenderSurface* a0, CONST_TV_RENDERSURFACE_DEPTHBUFFERMODE a1, int a2) { NativeState.Of(a0, "CTVRenderSurface").Set("DepthBufferMode", a1, a2); }
		internal static void SetIndex(CTVRenderSurface* a0, int a1) { NativeState.Of(a0, "CTVRenderSurface").SetAt("Index", a1); }
		internal static void SetNewCamera(CTVRenderSurface* a0, CTVCamera* a1) { NativeState.Of(a0, "CTVRenderSurface").Set("NewCamera", (System.IntPtr)a1); }
		internal static void SetSystemMemCopy(CTVRenderSurface* a0, bool a1, bool a2) { NativeState.Of(a0, "CTVRenderSurface").Set("SystemMemCopy", a1, a2); }
		internal static bool StartCubeRender(CTVRenderSurface* a0, int a1, bool a2) { return NativeState.To<bool>(NativeState.Of(a0, "CTVRenderSurface").Get("StartCubeRender", a1, a2)); }
		internal static bool StartRender(CTVRenderSurface* a0, bool a1) { return NativeState.To<bool>(NativeState.Of(a0, "CTVRenderSurface").Get("StartRender", a1)); }
		internal static void TV_DELETE(CTVRenderSurface* a0) { NativeState.Forget(a0); Module1.delete(a0); }
	}
	public unsafe partial struct CTVScreen2DImmediate
	{
		public void __delDtor(uint a0) { NativeState.Forget(Self()); Module1.delete(Self()); }
		public void Action_Begin2D() { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Action_Begin2D"); }
		public void Action_End2D() { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Action_End2D"); }
		public void Delete_Background() { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Delete_Background"); }
		public void Draw_Background() { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_Background"); }
		public void Draw_Box(float a0, float a1, float a2, float a3, int a4) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_Box", a0, a1, a2, a3, a4); }
		public void Draw_Circle(float a0, float a1, float a2, int a3, int a4) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_Circle", a0, a1, a2, a3, a4); }
		public void Draw_Ellipse(float a0, float a1, float a2, float a3, int a4, int a5) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_Ellipse", a0, a1, a2, a3, a4, a5); }
		public void Draw_FilledBox(float a0, float a1, float a2, float a3, int a4, int a5, int a6, int a7) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_FilledBox", a0, a1, a2, a3, a4, a5, a6, a7); }
		public void Draw_FilledCircle(float a0, float a1, float a2, int a3, int a4) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_FilledCircle", a0, a1, a2, a3, a4); }
		public void Draw_FilledEllipse(float a0, float a1, float a2, float a3, int a4, int a5) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_FilledEllipse", a0, a1, a2, a3, a4, a5); }
		public void Draw_FilledTriangle(float a0, float a1, float a2, float a3, float a4, float a5, int a6, int a7, int a8) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_FilledTriangle", a0, a1, a2, a3, a4, a5, a6, a7, a8); }
		public void Draw_FullscreenQuadWithShader(CTVShader* a0, float a1, float a2, float a3, float a4, int a5, int a6) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_FullscreenQuadWithShader", (System.IntPtr)a0, a1, a2, a3, a4, a5, a6); }
		public void Draw_Line(float a0, float a1, float a2, float a3, int a4, int a5) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_Line", a0, a1, a2, a3, a4, a5); }
		public void Draw_Line3D(float a0, float a1, float a2, float a3, float a4, float a5, int a6, int a7) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_Line3D", a0, a1, a2, a3, a4, a5, a6, a7); }
		public void Draw_Point(float a0, float a1, int a2) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_Point", a0, a1, a2); }
		public void Draw_QuadWithShader(CTVShader* a0, float a1, float a2, float a3, float a4, float a5, float a6, float a7, float a8, int a9, int a10) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_QuadWithShader", (System.IntPtr)a0, a1, a2, a3, a4, a5, a6, a7, a8, a9, a10); }
		public bool Draw_RollOver(int a0, int a1, float a2, float a3, float a4, float a5) { return NativeState.To<bool>(NativeState.Of(Self(), "CTVScreen2DImmediate").Get("Draw_RollOver", a0, a1, a2, a3, a4, a5)); }
		public bool Draw_RollOverEx(int a0, int a1, float a2, float a3, float a4, float a5, float a6, float a7, float a8, float a9) { return NativeState.To<bool>(NativeState.Of(Self(), "CTVScreen2DImmediate").Get("Draw_RollOverEx", a0, a1, a2, a3, a4, a5, a6, a7, a8, a9)); }
		public void Draw_Sprite(int a0, float a1, float a2, int a3) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_Sprite", a0, a1, a2, a3); }
		public void Draw_SpriteScaled(int a0, float a1, float a2, int a3, float a4, float a5) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_SpriteScaled", a0, a1, a2, a3, a4, a5); }
		public void Draw_Texture(int a0, float a1, float a2, float a3, float a4, int a5, int a6, int a7, int a8, float a9, float a10, float a11, float a12) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_Texture", a0, a1, a2, a3, a4, a5, a6, a7, a8, a9, a10, a11, a12); }
		public void Draw_TextureRotated(int a0, float a1, float a2, float a3, float a4, float a5, int a6, int a7, int a8, int a9, float a10, float a11, float a12, float a13) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_TextureRotated", a0, a1, a2, a3, a4, a5, a6, a7, a8, a9, a10, a11, a12, a13); }
		public void Draw_TextureRotatedEx(int a0, float a1, float a2, float a3, float a4, float a5, float a6, float a7, int a8, int a9, int a10, int a11, float a12, float a13, float a14, float a15) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_TextureRotatedEx", a0, a1, a2, a3, a4, a5, a6, a7, a8, a9, a10, a11, a12, a13, a14, a15); }
		public void Draw_Triangle(float a0, float a1, float a2, float a3, float a4, float a5, int a6) { NativeState.Of(Self(), "CTVScreen2DImmediate").Call("Draw_Triangle", a0, a1, a2, a3, a4, a5, a6); }
		public void Load_Background(sbyte* a0, bool a1) { if (!NativeState.Of(Self(), "CTVScreen2DImmediate").LoadFrom(NativeState.S(a0))) return ;  }
		public cCONST_TV_TEXTUREFILTER Settings_GetTextureFilter() { return (cCONST_TV_TEXTUREFILTER)NativeState.To<int>(NativeState.Of(Self(), "CTVScreen2DImmediate").Get("Settings_TextureFilter")); }
		public void Settings_Set3DLineParameters(bool a0) { NativeState.Of(Self(), "CTVScreen2DImmediate").Set("Settings_3DLineParameters", a0); }
		public void Settings_SetAlphaBlending(bool a0, cCONST_TV_BLENDINGMODE a1) { NativeState.Of(Self(), "CTVScreen2DImmediate").Set("Settings_AlphaBlending", a0, a1); }
		public void Settings_SetAlphaBlendingEx(bool a0, cCONST_TV_BLENDEX a1, cCONST_TV_BLENDEX a2) { NativeState.Of(Self(), "CTVScreen2DImmediate").Set("Settings_AlphaBlendingEx", a0, a1, a2); }
		public void Settings_SetAlphaTest(bool a0, int a1) { NativeState.Of(Self(), "CTVScreen2DImmediate").Set("Settings_AlphaTest", a0, a1); }
		public void Settings_SetAutoDrawBackground(bool a0) { NativeState.Of(Self(), "CTVScreen2DImmediate").Set("Settings_AutoDrawBackground", a0); }
		public void Settings_SetClamping(bool a0) { NativeState.Of(Self(), "CTVScreen2DImmediate").Set("Settings_Clamping", a0); }
		public void Settings_SetTextureFilter(cCONST_TV_TEXTUREFILTER a0) { NativeState.Of(Self(), "CTVScreen2DImmediate").Set("Settings_TextureFilter", a0); }
	}
	public unsafe partial struct CTVTextureFactory
	{
		public int AddAlphaChannel(int a0, int a1, sbyte* a2) { return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Add("AddAlphaChannel", a0, a1, NativeState.S(a2))); }
		public void ConvertNormalMap(int a0, bool a1, bool a2, bool a3) { NativeState.Of(Self(), "CTVTextureFactory").Call("ConvertNormalMap", a0, a1, a2, a3); }
		public int CreateAlphaTexture(int a0, int a1, sbyte* a2) { return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Add("CreateAlphaTexture", a0, a1, NativeState.S(a2))); }
		public int CreateNormalMap(int a0, float a1) { return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Add("CreateNormalMap", a0, a1)); }
		public int CreateProceduralTexture(sbyte* a0, sbyte* a1, int a2, int a3, int a4, cCONST_TV_TEXTURETYPE a5, sbyte* a6) { return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Add("CreateProceduralTexture", NativeState.S(a0), NativeState.S(a1), a2, a3, a4, a5, NativeState.S(a6))); }
		public int CreateProceduralTextureFromFile(sbyte* a0, sbyte* a1, int a2, int a3, int a4, cCONST_TV_TEXTURETYPE a5, sbyte* a6) { return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Add("CreateProceduralTextureFromFile", NativeState.S(a0), NativeState.S(a1), a2, a3, a4, a5, NativeState.S(a6))); }
		public int CreateTexture(int a0, int a1, bool a2, sbyte* a3) { return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Add("CreateTexture", a0, a1, a2, NativeState.S(a3))); }
		public int CreateTextureEx(int a0, int a1, cCONST_TV_RENDERSURFACEFORMAT a2, sbyte* a3) { return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Add("CreateTextureEx", a0, a1, a2, NativeState.S(a3))); }
		public static void Delete(CTVTextureFactory* a0) { NativeState.Forget(a0); Module1.delete(a0); }
		public void DeleteAllTextures(bool a0) { int n = NativeState.Of(Self(), "CTVTextureFactory").Count(); NativeState.Of(Self(), "CTVTextureFactory").Items.Clear(); }
		public void DestroyTextureCycle(int a0) { NativeState.Of(Self(), "CTVTextureFactory").Remove(a0); }
		public void DumpAllToDebug() { NativeState.Of(Self(), "CTVTextureFactory").Call("DumpAllToDebug"); }
		public void ForceTextureLoading(bool a0) { NativeState.Of(Self(), "CTVTextureFactory").Call("ForceTextureLoading", a0); }
		public int GetActiveCount() { return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Get("ActiveCount")); }
		public float GetCycleKeyframe(int a0) { return NativeState.To<float>(NativeState.Of(Self(), "CTVTextureFactory").GetAt("CycleKeyframe", a0)); }
		public int GetFreeTextureMemory() { return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Get("FreeTextureMemory")); }
		public int GetIndex() { return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Get("Index")); }
		public int GetTextureByName(sbyte* a0) { return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Get("TextureByName", NativeState.S(a0))); }
		public int GetTextureCount() { return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Get("TextureCount")); }
		public int GetTextureDC(int a0) { return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").GetAt("TextureDC", a0)); }
		public int GetTextureRefCount(int a0) { return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").GetAt("TextureRefCount", a0)); }
		public int GetUsedTextureMemory() { return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Get("UsedTextureMemory")); }
		public int LoadAlphaTexture(sbyte* a0, sbyte* a1, int a2, int a3) { if (!NativeState.Of(Self(), "CTVTextureFactory").LoadFrom(NativeState.S(a0))) return -1; return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Add("LoadAlphaTexture", NativeState.S(a0), NativeState.S(a1), a2, a3)); }
		public int LoadBumpTexture(sbyte* a0, sbyte* a1, int a2, int a3, bool a4, float a5) { if (!NativeState.Of(Self(), "CTVTextureFactory").LoadFrom(NativeState.S(a0))) return -1; return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Add("LoadBumpTexture", NativeState.S(a0), NativeState.S(a1), a2, a3, a4, a5)); }
		public int LoadCubeTexture(sbyte* a0, sbyte* a1, int a2, cCONST_TV_COLORKEY a3, bool a4) { if (!NativeState.Of(Self(), "CTVTextureFactory").LoadFrom(NativeState.S(a0))) return -1; return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Add("LoadCubeTexture", NativeState.S(a0), NativeState.S(a1), a2, a3, a4)); }
		public int LoadDUDVTexture(sbyte* a0, sbyte* a1, int a2, int a3, float a4, bool a5) { if (!NativeState.Of(Self(), "CTVTextureFactory").LoadFrom(NativeState.S(a0))) return -1; return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Add("LoadDUDVTexture", NativeState.S(a0), NativeState.S(a1), a2, a3, a4, a5)); }
		public int LoadVolumeTexture(sbyte* a0, sbyte* a1, cCONST_TV_COLORKEY a2, bool a3) { if (!NativeState.Of(Self(), "CTVTextureFactory").LoadFrom(NativeState.S(a0))) return -1; return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Add("LoadVolumeTexture", NativeState.S(a0), NativeState.S(a1), a2, a3)); }
		public bool LockTexture(int a0, bool a1) { return NativeState.To<bool>(NativeState.Of(Self(), "CTVTextureFactory").Get("LockTexture", a0, a1)); }
		public void ReleaseTextureDC(int a0, bool a1) { NativeState.Of(Self(), "CTVTextureFactory").Call("ReleaseTextureDC", a0, a1); }
		public void ResetCycle(int a0) { NativeState.Of(Self(), "CTVTextureFactory").Call("ResetCycle", a0); }
		public bool SaveTexture(int a0, sbyte* a1, cCONST_TV_IMAGEFORMAT a2) { bool ok = NativeState.Of(Self(), "CTVTextureFactory").SaveTo(NativeState.S(a1)); return ok; }
		public void SetCycleKeyframe(int a0, float a1) { NativeState.Of(Self(), "CTVTextureFactory").SetAt("CycleKeyframe", a0, a1); }
		public void SetCycleProperties(int a0, float a1, bool a2) { NativeState.Of(Self(), "CTVTextureFactory").SetAt("CycleProperties", a0, a1, a2); }
		public void SetIndex(int a0) { NativeState.Of(Self(), "CTVTextureFactory").SetAt("Index", a0); }
		public int SetTextureMode(cCONST_TV_TEXTUREMODE a0) { NativeState.Of(Self(), "CTVTextureFactory").Set("TextureMode", a0); return NativeState.To<int>(NativeState.Of(Self(), "CTVTextureFactory").Get("TextureMode")); }
		public void SetTextureName(int a0, sbyte* a1) { NativeState.Of(Self(), "CTVTextureFactory").SetAt("TextureName", a0, NativeState.S(a1)); }
		public void SetTexturePathStorage(cCONST_TV_TEXTUREPATHSTORAGE a0) { NativeState.Of(Self(), "CTVTextureFactory").Set("TexturePathStorage", a0); }
		public void SetTextureSharing(bool a0, bool a1) { NativeState.Of(Self(), "CTVTextureFactory").Set("TextureSharing", a0, a1); }
		public void UnlockTexture(int a0, bool a1) { NativeState.Of(Self(), "CTVTextureFactory").Call("UnlockTexture", a0, a1); }
	}
	internal unsafe partial class Module1
	{
		internal static void DestructMathLibrary(CTVMathLibrary* a0) { NativeState.Forget(a0); }
		internal static void DestructAI(CTVAI* a0) { NativeState.Forget(a0); }
		internal static void DestructAtmosphere(CTVAtmosphere* a0) { NativeState.Forget(a0); }
		internal static void DestructCamera(CTVCamera* a0) { NativeState.Forget(a0); }
		internal static void DestructCameraFactory(CTVCameraFactory* a0) { NativeState.Forget(a0); }
		internal static void DestructDeviceInfo(CTVDeviceInfo* a0) { NativeState.Forget(a0); }
		internal static void DestructEngine(CTVEngine* a0) { NativeState.Forget(a0); }
		internal static void DestructGameController(CTVGameController* a0) { NativeState.Forget(a0); }
		internal static void DestructGameControllers(CTVGameControllers* a0) { NativeState.Forget(a0); }
		internal static void DestructGlobals(CTVGlobals* a0) { NativeState.Forget(a0); }
		internal static void DestructGraphicEffect(CTVGraphicEffect* a0) { NativeState.Forget(a0); }
		internal static void DestructInputEngine(CTVInputEngine* a0) { NativeState.Forget(a0); }
		internal static void DestructInternalObjects(CTVInternalObjects* a0) { NativeState.Forget(a0); }
		internal static void DestructLandscape(CTVLandscape* a0) { NativeState.Forget(a0); }
		internal static void DestructLightEngine(CTVLightEngine* a0) { NativeState.Forget(a0); }
		internal static void DestructMaterialFactory(CTVMaterialFactory* a0) { NativeState.Forget(a0); }
		internal static void DestructMiniMesh(CTVMiniMesh* a0) { NativeState.Forget(a0); }
		internal static void DestructNode(CTVNode* a0) { NativeState.Forget(a0); }
		internal static void DestructParticleSystem(CTVParticleSystem* a0) { NativeState.Forget(a0); }
		internal static void DestructPath(CTVPath* a0) { NativeState.Forget(a0); }
		internal static void DestructRenderSurface(CTVRenderSurface* a0) { NativeState.Forget(a0); }
		internal static void DestructScene(CTVScene* a0) { NativeState.Forget(a0); }
		internal static void DestructScreen2DImmediate(CTVScreen2DImmediate* a0) { NativeState.Forget(a0); }
		internal static void DestructScreen2DText(CTVScreen2DText* a0) { NativeState.Forget(a0); }
		internal static void DestructShader(CTVShader* a0) { NativeState.Forget(a0); }
		internal static void DestructTextureFactory(CTVTextureFactory* a0) { NativeState.Forget(a0); }
		internal static void DestructViewport(CTVViewport* a0) { NativeState.Forget(a0); }
		internal static void AttachCameraTo(CTVCamera* a0, cCONST_TV_NODETYPE a1, int a2, int a3, bool a4) { NativeState.Of(a0, "CTVCamera").Call("AttachCameraTo", a1, a2, a3, a4); }
		internal static void TVLightEngine_SetProjectiveShadowsProperties(CTVLightEngine* a0, int a1, cCONST_TV_LIGHTSHADOW a2, int a3) { NativeState.Of(a0, "CTVLightEngine").SetAt("ProjectiveShadowsProperties", a1, a2, a3); }
		internal static void TVLightEngine_SetLightSpotFalloff(CTVLightEngine* a0, int a1, float a2) { NativeState.Of(a0, "CTVLightEngine").SetAt("LightSpotFalloff", a1, a2); }
		internal static void TVLightEngine_SetLightType(CTVLightEngine* a0, int a1, cCONST_TV_LIGHTTYPE a2) { NativeState.Of(a0, "CTVLightEngine").SetAt("LightType", a1, a2); }
		internal static void TVLightEngine_SetLightSpotAngles(CTVLightEngine* a0, int a1, float a2, float a3) { NativeState.Of(a0, "CTVLightEngine").SetAt("LightSpotAngles", a1, a2, a3); }
		internal static sbyte* TVLightEngine_GetLightName(CTVLightEngine* a0, int a1) { return NativeState.Str(NativeState.Of(a0, "CTVLightEngine").GetAt("LightName", a1)); }
		internal static void TVLightEngine_SetGlobalAmbient(CTVLightEngine* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVLightEngine").Set("GlobalAmbient", a1, a2, a3); }
		internal static void TVLightEngine_SetLightCubeMap(CTVLightEngine* a0, int a1, int a2) { NativeState.Of(a0, "CTVLightEngine").SetAt("LightCubeMap", a1, a2); }
		internal static void TVLightEngine_SetSpecularLighting(CTVLightEngine* a0, bool a1) { NativeState.Of(a0, "CTVLightEngine").Set("SpecularLighting", a1); }
		internal static int TVLightEngine_GetLightFromName(CTVLightEngine* a0, sbyte* a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVLightEngine").Get("LightFromName", NativeState.S(a1))); }
		internal static void TVLightEngine_EnableLight(CTVLightEngine* a0, int a1, bool a2) { NativeState.Of(a0, "CTVLightEngine").SetAt("Light", a1, a2); }
		internal static void TVLightEngine_SetBumpLightProperties(CTVLightEngine* a0, int a1, bool a2, bool a3) { NativeState.Of(a0, "CTVLightEngine").SetAt("BumpLightProperties", a1, a2, a3); }
		internal static void TVLightEngine_SetLightProperties(CTVLightEngine* a0, int a1, bool a2, bool a3, bool a4) { NativeState.Of(a0, "CTVLightEngine").SetAt("LightProperties", a1, a2, a3, a4); }
		internal static void TVLightEngine_SetLightDirection(CTVLightEngine* a0, int a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVLightEngine").SetAt("LightDirection", a1, a2, a3, a4); }
		internal static void TVLightEngine_SetLightRange(CTVLightEngine* a0, int a1, float a2) { NativeState.Of(a0, "CTVLightEngine").SetAt("LightRange", a1, a2); }
		internal static void TVLightEngine_SetLightDiffuseColor(CTVLightEngine* a0, int a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVLightEngine").SetAt("LightDiffuseColor", a1, a2, a3, a4); }
		internal static void TVLightEngine_SetLightAmbientColor(CTVLightEngine* a0, int a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVLightEngine").SetAt("LightAmbientColor", a1, a2, a3, a4); }
		internal static void TVLightEngine_SetLightSpecularColor(CTVLightEngine* a0, int a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVLightEngine").SetAt("LightSpecularColor", a1, a2, a3, a4); }
		internal static void TVLightEngine_SetLightColor(CTVLightEngine* a0, int a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVLightEngine").SetAt("LightColor", a1, a2, a3, a4); }
		internal static void TVLightEngine_SetLightAttenuation(CTVLightEngine* a0, int a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVLightEngine").SetAt("LightAttenuation", a1, a2, a3, a4); }
		internal static void TVLightEngine_SetLightPosition(CTVLightEngine* a0, int a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVLightEngine").SetAt("LightPosition", a1, a2, a3, a4); }
		internal static void TVMaterialFactory_SetMaterialName(CTVMaterialFactory* a0, int a1, sbyte* a2) { NativeState.Of(a0, "CTVMaterialFactory").SetAt("MaterialName", a1, NativeState.S(a2)); }
		internal static int TVMaterialFactory_Duplicate(CTVMaterialFactory* a0, int a1, sbyte* a2) { return NativeState.To<int>(NativeState.Of(a0, "CTVMaterialFactory").Add("Duplicate", a1, NativeState.S(a2))); }
		internal static void TVMaterialFactory_SetPRTSubSurfRefractionIndexRatio(CTVMaterialFactory* a0, int a1, float a2) { NativeState.Of(a0, "CTVMaterialFactory").SetAt("PRTSubSurfRefractionIndexRatio", a1, a2); }
		internal static void TVMaterialFactory_SetPRTSubSurfReducedScattering(CTVMaterialFactory* a0, int a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVMaterialFactory").SetAt("PRTSubSurfReducedScattering", a1, a2, a3, a4); }
		internal static void TVMaterialFactory_SetPRTSubSurfAbsorption(CTVMaterialFactory* a0, int a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVMaterialFactory").SetAt("PRTSubSurfAbsorption", a1, a2, a3, a4); }
		internal static void TVMaterialFactory_EnablePRTSubSurface(CTVMaterialFactory* a0, int a1, bool a2) { NativeState.Of(a0, "CTVMaterialFactory").SetAt("PRTSubSurface", a1, a2); }
		internal static float TVMaterialFactory_GetOpacity(CTVMaterialFactory* a0, int a1) { return NativeState.To<float>(NativeState.Of(a0, "CTVMaterialFactory").GetAt("Opacity", a1)); }
		internal static void TVMaterialFactory_SetOpacity(CTVMaterialFactory* a0, int a1, float a2) { NativeState.Of(a0, "CTVMaterialFactory").SetAt("Opacity", a1, a2); }
		internal static sbyte* TVMaterialFactory_GetMaterialName(CTVMaterialFactory* a0, int a1) { return NativeState.Str(NativeState.Of(a0, "CTVMaterialFactory").GetAt("MaterialName", a1)); }
		internal static bool TVMaterialFactory_IsMaterialActive(CTVMaterialFactory* a0, int a1) { return NativeState.To<bool>(NativeState.Of(a0, "CTVMaterialFactory").GetAt("MaterialActive", a1)); }
		internal static int TVMaterialFactory_GetActiveCount(CTVMaterialFactory* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVMaterialFactory").Get("ActiveCount")); }
		internal static int TVMaterialFactory_GetCount(CTVMaterialFactory* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVMaterialFactory").Get("Count")); }
		internal static int TVMaterialFactory_GetMaterialByName(CTVMaterialFactory* a0, sbyte* a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVMaterialFactory").Get("MaterialByName", NativeState.S(a1))); }
		internal static void TVMaterialFactory_DeleteMaterial(CTVMaterialFactory* a0, int a1) { NativeState.Of(a0, "CTVMaterialFactory").Remove(a1); }
		internal static void TVMaterialFactory_DeleteAllMaterials(CTVMaterialFactory* a0) { int n = NativeState.Of(a0, "CTVMaterialFactory").Count(); NativeState.Of(a0, "CTVMaterialFactory").Items.Clear(); }
		internal static float TVMaterialFactory_GetPower(CTVMaterialFactory* a0, int a1) { return NativeState.To<float>(NativeState.Of(a0, "CTVMaterialFactory").GetAt("Power", a1)); }
		internal static void TVMaterialFactory_SetPower(CTVMaterialFactory* a0, int a1, float a2) { NativeState.Of(a0, "CTVMaterialFactory").SetAt("Power", a1, a2); }
		internal static void TVMaterialFactory_SetEmissive(CTVMaterialFactory* a0, int a1, float a2, float a3, float a4, float a5) { NativeState.Of(a0, "CTVMaterialFactory").SetAt("Emissive", a1, a2, a3, a4, a5); }
		internal static void TVMaterialFactory_SetDiffuse(CTVMaterialFactory* a0, int a1, float a2, float a3, float a4, float a5) { NativeState.Of(a0, "CTVMaterialFactory").SetAt("Diffuse", a1, a2, a3, a4, a5); }
		internal static void TVMaterialFactory_SetAmbient(CTVMaterialFactory* a0, int a1, float a2, float a3, float a4, float a5) { NativeState.Of(a0, "CTVMaterialFactory").SetAt("Ambient", a1, a2, a3, a4, a5); }
		internal static void TVMaterialFactory_SetSpecular(CTVMaterialFactory* a0, int a1, float a2, float a3, float a4, float a5) { NativeState.Of(a0, "CTVMaterialFactory").SetAt("Specular", a1, a2, a3, a4, a5); }
		internal static int TVMaterialFactory_CreateMaterialQuick(CTVMaterialFactory* a0, float a1, float a2, float a3, float a4, sbyte* a5) { return NativeState.To<int>(NativeState.Of(a0, "CTVMaterialFactory").Add("CreateMaterialQuick", a1, a2, a3, a4, NativeState.S(a5))); }
		internal static int TVMaterialFactory_CreateLightMaterial(CTVMaterialFactory* a0, float a1, float a2, float a3, float a4, float a5, float a6, sbyte* a7) { return NativeState.To<int>(NativeState.Of(a0, "CTVMaterialFactory").Add("CreateLightMaterial", a1, a2, a3, a4, a5, a6, NativeState.S(a7))); }
		internal static int TVMaterialFactory_CreateMaterial(CTVMaterialFactory* a0, sbyte* a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVMaterialFactory").Add("CreateMaterial", NativeState.S(a1))); }
		internal static void TVPackage_SetArchiveCompressed(CTVPackage* a0, bool a1, int a2) { NativeState.Of(a0, "CTVPackage").Set("ArchiveCompressed", a1, a2); }
		internal static bool TVPackage_CompactPackage(CTVPackage* a0, int a1) { return NativeState.To<bool>(NativeState.Of(a0, "CTVPackage").GetAt("CompactPackage", a1)); }
		internal static void TVPackage_CleanUp(CTVPackage* a0, int a1) { NativeState.Of(a0, "CTVPackage").Call("CleanUp", a1); }
		internal static void TVPackage_SetCheckCRC32(CTVPackage* a0, bool a1) { NativeState.Of(a0, "CTVPackage").Set("CheckCRC32", a1); }
		internal static void TVParticleSystem_GetEmitterPower(CTVParticleSystem* a0, int a1, void* a2, void* a3, void* a4, void* a5) { NativeState.Of(a0, "CTVParticleSystem").Call("GetEmitterPower", a1, (System.IntPtr)a2, (System.IntPtr)a3, (System.IntPtr)a4, (System.IntPtr)a5); }
		internal static void TVParticleSystem_SetEmitterSpawnInterpolation(CTVParticleSystem* a0, int a1, bool a2) { NativeState.Of(a0, "CTVParticleSystem").SetAt("EmitterSpawnInterpolation", a1, a2); }
		internal static void TVParticleSystem_SetMiniMeshRotationScale(CTVParticleSystem* a0, int a1, bool a2, int a3, int a4, int a5, int a6, int a7, int a8) { NativeState.Of(a0, "CTVParticleSystem").SetAt("MiniMeshRotationScale", a1, a2, a3, a4, a5, a6, a7, a8); }
		internal static float TVParticleSystem_GetEmitterSpeed(CTVParticleSystem* a0, int a1) { return NativeState.To<float>(NativeState.Of(a0, "CTVParticleSystem").GetAt("EmitterSpeed", a1)); }
		internal static void TVParticleSystem_SetGlobalScale(CTVParticleSystem* a0, float a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVParticleSystem").Set("GlobalScale", a1, a2, a3, a4); }
		internal static void TVParticleSystem_SetBillboardRotation(CTVParticleSystem* a0, int a1, bool a2, float a3, float a4, float a5, float a6, float a7) { NativeState.Of(a0, "CTVParticleSystem").SetAt("BillboardRotation", a1, a2, a3, a4, a5, a6, a7); }
		internal static float TVParticleSystem_GetEmitterKeyFrame(CTVParticleSystem* a0, int a1) { return NativeState.To<float>(NativeState.Of(a0, "CTVParticleSystem").GetAt("EmitterKeyFrame", a1)); }
		internal static void TVParticleSystem_Enable(CTVParticleSystem* a0, bool a1) { NativeState.Of(a0, "CTVParticleSystem").Set("Enabled", a1); }
		internal static int CameraOccQuery_Begin(CTVCamera* a0, int a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVCamera").GetAt("CameraOccQuery_Begin", a1)); }
		internal static void CameraOccQuery_End(CTVCamera* a0) { NativeState.Of(a0, "CTVCamera").Call("CameraOccQuery_End"); }
		internal static int CameraOccQuery_GetData(CTVCamera* a0, int a1, bool a2) { return NativeState.To<int>(NativeState.Of(a0, "CTVCamera").GetAt("CameraOccQuery_Data", a1)); }
		internal static int CameraOccQuery_GetMaxQueries(CTVCamera* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVCamera").Get("CameraOccQuery_MaxQueries")); }
		internal static void CameraOccQuery_Init(CTVCamera* a0, int a1) { NativeState.Of(a0, "CTVCamera").Call("CameraOccQuery_Init", a1); }
		internal static void CameraSpline(CTVPath* a0, CTVCamera* a1, float a2, float a3) { NativeState.Of(a0, "CTVPath").Call("CameraSpline", (System.IntPtr)a1, a2, a3); }
		internal static void TVParticleSystem_SetTag(CTVParticleSystem* a0, sbyte* a1) { NativeState.Of(a0, "CTVParticleSystem").Set("Tag", NativeState.S(a1)); }
		internal static void TVParticleSystem_SetUserData(CTVParticleSystem* a0, int a1) { NativeState.Of(a0, "CTVParticleSystem").Set("UserData", a1); }
		internal static int TVParticleSystem_GetUserData(CTVParticleSystem* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVParticleSystem").Get("UserData")); }
		internal static sbyte* TVParticleSystem_GetTag(CTVParticleSystem* a0) { return NativeState.Str(NativeState.Of(a0, "CTVParticleSystem").Get("Tag")); }
		internal static CTVShader* TVParticleSystem_GetShader(CTVParticleSystem* a0, int a1) { return (CTVShader*)NativeState.Ptr(NativeState.Of(a0, "CTVParticleSystem").Get("Shader", a1), null); }
		internal static CTVParticleSystem* TVParticleSystem_Duplicate(CTVParticleSystem* a0, sbyte* a1) { return (CTVParticleSystem*)NativeState.Of(a0, "CTVParticleSystem").Make("Duplicate", "CTVParticleSystem", NativeState.S(a1)); }
		internal static void TVParticleSystem_SetName(CTVParticleSystem* a0, sbyte* a1) { NativeState.Of(a0, "CTVParticleSystem").Set("Name", NativeState.S(a1)); }
		internal static sbyte* TVParticleSystem_GetName(CTVParticleSystem* a0) { return NativeState.Str(NativeState.Of(a0, "CTVParticleSystem").Get("Name")); }
		internal static CTVShader* TVParticleSystem_GetBillboardShader(CTVParticleSystem* a0, int a1) { return (CTVShader*)NativeState.Ptr(NativeState.Of(a0, "CTVParticleSystem").Get("BillboardShader", a1), null); }
		internal static int TVParticleSystem_GetEmitterTexture(CTVParticleSystem* a0, int a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVParticleSystem").GetAt("EmitterTexture", a1)); }
		internal static void TVParticleSystem_SetGlobalRotation(CTVParticleSystem* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVParticleSystem").Set("GlobalRotation", a1, a2, a3); }
		internal static void TVParticleSystem_SetGlobalPosition(CTVParticleSystem* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVParticleSystem").Set("GlobalPosition", a1, a2, a3); }
		internal static cCONST_TV_EMITTERTYPE TVParticleSystem_GetEmitterType(CTVParticleSystem* a0, int a1) { return (cCONST_TV_EMITTERTYPE)NativeState.To<int>(NativeState.Of(a0, "CTVParticleSystem").GetAt("EmitterType", a1)); }
		internal static float TVParticleSystem_GetAttractorRadius(CTVParticleSystem* a0, int a1) { return NativeState.To<float>(NativeState.Of(a0, "CTVParticleSystem").GetAt("AttractorRadius", a1)); }
		internal static void TVParticleSystem_SetEmitterDirectionCubeMask(CTVParticleSystem* a0, int a1, bool a2, int a3) { NativeState.Of(a0, "CTVParticleSystem").SetAt("EmitterDirectionCubeMask", a1, a2, a3); }
		internal static void TVParticleSystem_PreGenerate(CTVParticleSystem* a0, int a1, int a2) { NativeState.Of(a0, "CTVParticleSystem").Call("PreGenerate", a1, a2); }
		internal static void TVParticleSystem_UpdateEx(CTVParticleSystem* a0, int a1, float a2) { NativeState.Of(a0, "CTVParticleSystem").Call("UpdateEx", a1, a2); }
		internal static void TVParticleSystem_ResetAll(CTVParticleSystem* a0) { NativeState.Of(a0, "CTVParticleSystem").Call("ResetAll"); }
		internal static void TVParticleSystem_ResetEmitter(CTVParticleSystem* a0, int a1) { NativeState.Of(a0, "CTVParticleSystem").Call("ResetEmitter", a1); }
		internal static void TVParticleSystem_SetEmitterLooping(CTVParticleSystem* a0, int a1, bool a2) { NativeState.Of(a0, "CTVParticleSystem").SetAt("EmitterLooping", a1, a2); }
		internal static void TVParticleSystem_DestroyAttractor(CTVParticleSystem* a0, int a1) { NativeState.Of(a0, "CTVParticleSystem").Remove(a1); }
		internal static void TVParticleSystem_DestroyEmitter(CTVParticleSystem* a0, int a1) { NativeState.Of(a0, "CTVParticleSystem").Remove(a1); }
		internal static void TVParticleSystem_SetEmitterEnable(CTVParticleSystem* a0, int a1, bool a2) { NativeState.Of(a0, "CTVParticleSystem").SetAt("Emitter", a1, a2); }
		internal static void TVParticleSystem_SetParentEx(CTVParticleSystem* a0, int a1, cCONST_TV_NODETYPE a2, int a3, int a4, float a5, float a6, float a7, float a8, float a9, float a10) { NativeState.Of(a0, "CTVParticleSystem").SetAt("ParentEx", a1, a2, a3, a4, a5, a6, a7, a8, a9, a10); }
		internal static void TVParticleSystem_SetParent(CTVParticleSystem* a0, int a1, cCONST_TV_NODETYPE a2, int a3, int a4) { NativeState.Of(a0, "CTVParticleSystem").SetAt("Parent", a1, a2, a3, a4); }
		internal static void TVParticleSystem_AttachTo(CTVParticleSystem* a0, int a1, cCONST_TV_NODETYPE a2, int a3, int a4, bool a5) { NativeState.Of(a0, "CTVParticleSystem").Call("AttachTo", a1, a2, a3, a4, a5); }
		internal static void TVParticleSystem_Destroy(CTVParticleSystem* a0) { NativeState.Forget(a0); }
		internal static void TVParticleSystem_SetAttractorRadius(CTVParticleSystem* a0, int a1, float a2) { NativeState.Of(a0, "CTVParticleSystem").SetAt("AttractorRadius", a1, a2); }
		internal static void TVParticleSystem_SetAttractorEnable(CTVParticleSystem* a0, int a1, bool a2) { NativeState.Of(a0, "CTVParticleSystem").SetAt("Attractor", a1, a2); }
		internal static void TVParticleSystem_SetAttractorParameters(CTVParticleSystem* a0, int a1, float a2, cCONST_TV_ATTRACTORVELOCITYPOWER a3) { NativeState.Of(a0, "CTVParticleSystem").SetAt("AttractorParameters", a1, a2, a3); }
		internal static int TVParticleSystem_CreateAttractor(CTVParticleSystem* a0, bool a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVParticleSystem").Add("CreateAttractor", a1)); }
		internal static void TVParticleSystem_Render(CTVParticleSystem* a0) { NativeState.Of(a0, "CTVParticleSystem").Call("Render"); }
		internal static void TVParticleSystem_Update(CTVParticleSystem* a0) { NativeState.Of(a0, "CTVParticleSystem").Call("Update"); }
		internal static void TVParticleSystem_SetEmitterAlphaTest(CTVParticleSystem* a0, int a1, bool a2, int a3, bool a4) { NativeState.Of(a0, "CTVParticleSystem").SetAt("EmitterAlphaTest", a1, a2, a3, a4); }
		internal static void TVParticleSystem_SetEmitterAlphaBlendingEx(CTVParticleSystem* a0, int a1, cCONST_TV_PARTICLECHANGE a2, cCONST_TV_BLENDEX a3, cCONST_TV_BLENDEX a4) { NativeState.Of(a0, "CTVParticleSystem").SetAt("EmitterAlphaBlendingEx", a1, a2, a3, a4); }
		internal static void TVParticleSystem_SetEmitterAlphaBlending(CTVParticleSystem* a0, int a1, cCONST_TV_PARTICLECHANGE a2, cCONST_TV_BLENDINGMODE a3) { NativeState.Of(a0, "CTVParticleSystem").SetAt("EmitterAlphaBlending", a1, a2, a3); }
		internal static void TVParticleSystem_SetEmitterSpeed(CTVParticleSystem* a0, int a1, float a2) { NativeState.Of(a0, "CTVParticleSystem").SetAt("EmitterSpeed", a1, a2); }
		internal static void TVParticleSystem_SetEmitterPower(CTVParticleSystem* a0, int a1, float a2, float a3, float a4, float a5) { NativeState.Of(a0, "CTVParticleSystem").SetAt("EmitterPower", a1, a2, a3, a4, a5); }
		internal static void TVParticleSystem_SetEmitterSphereRadius(CTVParticleSystem* a0, int a1, float a2) { NativeState.Of(a0, "CTVParticleSystem").SetAt("EmitterSphereRadius", a1, a2); }
		internal static void TVParticleSystem_SetEmitterShape(CTVParticleSystem* a0, int a1, cCONST_TV_EMITTERSHAPE a2) { NativeState.Of(a0, "CTVParticleSystem").SetAt("EmitterShape", a1, a2); }
		internal static void TVParticleSystem_SetPointSprite(CTVParticleSystem* a0, int a1, int a2, float a3, bool a4, float a5, float a6, float a7) { NativeState.Of(a0, "CTVParticleSystem").SetAt("PointSprite", a1, a2, a3, a4, a5, a6, a7); }
		internal static void TVParticleSystem_SetMiniMesh(CTVParticleSystem* a0, int a1, CTVMiniMesh* a2) { NativeState.Of(a0, "CTVParticleSystem").SetAt("MiniMesh", a1, (System.IntPtr)a2); }
		internal static void TVParticleSystem_SetBillboardShader(CTVParticleSystem* a0, int a1, CTVShader* a2) { NativeState.Of(a0, "CTVParticleSystem").SetAt("BillboardShader", a1, (System.IntPtr)a2); }
		internal static void TVParticleSystem_SetBillboard(CTVParticleSystem* a0, int a1, int a2, float a3, float a4, float a5, float a6) { NativeState.Of(a0, "CTVParticleSystem").SetAt("Billboard", a1, a2, a3, a4, a5, a6); }
		internal static int TVParticleSystem_CreateEmitter(CTVParticleSystem* a0, cCONST_TV_EMITTERTYPE a1, int a2) { return NativeState.To<int>(NativeState.Of(a0, "CTVParticleSystem").Add("CreateEmitter", a1, a2)); }
		internal static int TVParticleSystem_GetEmitterParticleCount(CTVParticleSystem* a0, int a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVParticleSystem").GetAt("EmitterParticleCount", a1)); }
		internal static int TVParticleSystem_GetGlobalParticleCount(CTVParticleSystem* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVParticleSystem").Get("GlobalParticleCount")); }
		internal static int TVParticleSystem_GetAttractorCount(CTVParticleSystem* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVParticleSystem").Get("AttractorCount")); }
		internal static int TVParticleSystem_GetEmitterCount(CTVParticleSystem* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVParticleSystem").Get("EmitterCount")); }
		internal static bool TVParticleSystem_Save(CTVParticleSystem* a0, sbyte* a1, bool a2) { bool ok = NativeState.Of(a0, "CTVParticleSystem").SaveTo(NativeState.S(a1)); return ok; }
		internal static bool TVParticleSystem_Load(CTVParticleSystem* a0, sbyte* a1) { if (!NativeState.Of(a0, "CTVParticleSystem").LoadFrom(NativeState.S(a1))) return false; return true; }
		internal static void TVPhysics_InvalideCache(CTVPhysics* a0) { NativeState.Of(a0, "CTVPhysics").Call("InvalideCache"); }
		internal static void TVPhysics_SetThreadCount(CTVPhysics* a0, int a1) { NativeState.Of(a0, "CTVPhysics").Set("ThreadCount", a1); }
		internal static void TVPhysics_SetMultiThreadSolvePerIsland(CTVPhysics* a0, bool a1) { NativeState.Of(a0, "CTVPhysics").Set("MultiThreadSolvePerIsland", a1); }
		internal static void TVPhysics_SetMaxEventCount(CTVPhysics* a0, int a1) { NativeState.Of(a0, "CTVPhysics").Set("MaxEventCount", a1); }
		internal static bool TVPhysics_TestCollision(CTVPhysics* a0, int a1, int a2, bool a3) { return NativeState.To<bool>(NativeState.Of(a0, "CTVPhysics").Get("TestCollision", a1, a2, a3)); }
		internal static int TVPhysics_CreateNewSimulation(CTVPhysics* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").Add("CreateNewSimulation")); }
		internal static void TVPhysics_SetActiveSimulation(CTVPhysics* a0, int a1) { NativeState.Of(a0, "CTVPhysics").SetAt("ActiveSimulation", a1); }
		internal static int TVPhysics_GetActiveSimulation(CTVPhysics* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").Get("ActiveSimulation")); }
		internal static void TVPhysics_DestroySimulation(CTVPhysics* a0, int a1) { NativeState.Of(a0, "CTVPhysics").Remove(a1); }
		internal static void TVPhysics_ComputeAccurateInertia(CTVPhysics* a0, int a1) { NativeState.Of(a0, "CTVPhysics").Call("ComputeAccurateInertia", a1); }
		internal static void TVPhysics_EnableCPUOptimizations(CTVPhysics* a0, bool a1) { NativeState.Of(a0, "CTVPhysics").Set("CPUOptimizations", a1); }
		internal static void TVPhysics_SetBodyCollidable(CTVPhysics* a0, int a1, bool a2) { NativeState.Of(a0, "CTVPhysics").SetAt("BodyCollidable", a1, a2); }
		internal static void TVPhysics_SetVehicleWheelMaterialGroup(CTVPhysics* a0, int a1, int a2, int a3) { NativeState.Of(a0, "CTVPhysics").Set("VehicleWheelMaterialGroup", a1, a2, a3); }
		internal static void TVPhysics_SetUniversalJointLimits(CTVPhysics* a0, int a1, bool a2, float a3, float a4, float a5, float a6) { NativeState.Of(a0, "CTVPhysics").Set("UniversalJointLimits", a1, a2, a3, a4, a5, a6); }
		internal static float TVPhysics_GetBodyMass(CTVPhysics* a0, int a1) { return NativeState.To<float>(NativeState.Of(a0, "CTVPhysics").GetAt("BodyMass", a1)); }
		internal static void TVPhysics_AddCapsuleEx(CTVPhysics* a0, int a1, float a2, float a3, float a4, float a5, float a6, float a7, float a8, float a9) { NativeState.Of(a0, "CTVPhysics").Call("AddCapsuleEx", a1, a2, a3, a4, a5, a6, a7, a8, a9); }
		internal static void TVPhysics_SetMaterialInteractionContinuousCollision(CTVPhysics* a0, int a1, int a2, bool a3) { NativeState.Of(a0, "CTVPhysics").Set("MaterialInteractionContinuousCollision", a1, a2, a3); }
		internal static void TVPhysics_SetJointCollision(CTVPhysics* a0, int a1, bool a2) { NativeState.Of(a0, "CTVPhysics").SetAt("JointCollision", a1, a2); }
		internal static void TVPhysics_SyncBodiesWithBones(CTVPhysics* a0, CTVActor* a1) { NativeState.Of(a0, "CTVPhysics").Call("SyncBodiesWithBones", (System.IntPtr)a1); }
		internal static void TVPhysics_UnfreezeBody(CTVPhysics* a0, int a1) { NativeState.Of(a0, "CTVPhysics").Call("UnfreezeBody", a1); }
		internal static void TVPhysics_FreezeBody(CTVPhysics* a0, int a1) { NativeState.Of(a0, "CTVPhysics").Call("FreezeBody", a1); }
		internal static void TVPhysics_AddActorBone(CTVPhysics* a0, int a1, CTVActor* a2, int a3) { NativeState.Of(a0, "CTVPhysics").Call("AddActorBone", a1, (System.IntPtr)a2, a3); }
		internal static int TVPhysics_CreateActorBody(CTVPhysics* a0, float a1, CTVActor* a2, cCONST_TV_PHYSICSBODY_BOUNDING a3) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").Add("CreateActorBody", a1, (System.IntPtr)a2, a3)); }
		internal static void TVPhysics_AddActor(CTVPhysics* a0, int a1, CTVActor* a2, cCONST_TV_PHYSICSBODY_BOUNDING a3, bool a4) { NativeState.Of(a0, "CTVPhysics").Call("AddActor", a1, (System.IntPtr)a2, a3, a4); }
		internal static void TVPhysics_AddActorEx(CTVPhysics* a0, int a1, CTVActor* a2, cCONST_TV_PHYSICSBODY_BOUNDING a3, float a4, float a5, float a6, float a7, float a8, float a9) { NativeState.Of(a0, "CTVPhysics").Call("AddActorEx", a1, (System.IntPtr)a2, a3, a4, a5, a6, a7, a8, a9); }
		internal static float TVPhysics_GetVehicleWheelSteering(CTVPhysics* a0, int a1, int a2) { return NativeState.To<float>(NativeState.Of(a0, "CTVPhysics").GetAt("VehicleWheelSteering", a1)); }
		internal static void TVPhysics_SetJointStiffness(CTVPhysics* a0, int a1, float a2) { NativeState.Of(a0, "CTVPhysics").SetAt("JointStiffness", a1, a2); }
		internal static void TVPhysics_SetFrictionModel(CTVPhysics* a0, cCONST_TV_PHYSICS_FRICTION a1) { NativeState.Of(a0, "CTVPhysics").Set("FrictionModel", a1); }
		internal static void TVPhysics_SetSolverModel(CTVPhysics* a0, cCONST_TV_PHYSICS_SOLVER a1) { NativeState.Of(a0, "CTVPhysics").Set("SolverModel", a1); }
		internal static void TVPhysics_SetBodyMass(CTVPhysics* a0, int a1, float a2) { NativeState.Of(a0, "CTVPhysics").SetAt("BodyMass", a1, a2); }
		internal static void TVPhysics_VehicleReset(CTVPhysics* a0, int a1) { NativeState.Of(a0, "CTVPhysics").Call("VehicleReset", a1); }
		internal static void TVPhysics_SetBodyCoriolisForces(CTVPhysics* a0, int a1, bool a2) { NativeState.Of(a0, "CTVPhysics").SetAt("BodyCoriolisForces", a1, a2); }
		internal static float TVPhysics_GetBodyTotalVolume(CTVPhysics* a0, int a1) { return NativeState.To<float>(NativeState.Of(a0, "CTVPhysics").GetAt("BodyTotalVolume", a1)); }
		internal static void TVPhysics_SetBodyContinuousCollision(CTVPhysics* a0, int a1, bool a2) { NativeState.Of(a0, "CTVPhysics").SetAt("BodyContinuousCollision", a1, a2); }
		internal static float TVPhysics_VehicleWheelGetMaxBrakeAcceleration(CTVPhysics* a0, int a1, int a2) { return NativeState.To<float>(NativeState.Of(a0, "CTVPhysics").GetAt("VehicleWheelGetMaxBrakeAcceleration", a1)); }
		internal static bool TVPhysics_IsVehicleWheelLosingSideGrip(CTVPhysics* a0, int a1, int a2) { return NativeState.To<bool>(NativeState.Of(a0, "CTVPhysics").GetAt("VehicleWheelLosingSideGrip", a1)); }
		internal static bool TVPhysics_IsVehicleWheelLosingTraction(CTVPhysics* a0, int a1, int a2) { return NativeState.To<bool>(NativeState.Of(a0, "CTVPhysics").GetAt("VehicleWheelLosingTraction", a1)); }
		internal static bool TVPhysics_IsVehicleWheelColliding(CTVPhysics* a0, int a1, int a2) { return NativeState.To<bool>(NativeState.Of(a0, "CTVPhysics").GetAt("VehicleWheelColliding", a1)); }
		internal static void TVPhysics_VehicleWheelBrake(CTVPhysics* a0, int a1, int a2, float a3, float a4) { NativeState.Of(a0, "CTVPhysics").Call("VehicleWheelBrake", a1, a2, a3, a4); }
		internal static void TVPhysics_VehicleWheelHandBrake(CTVPhysics* a0, int a1, int a2, float a3, float a4) { NativeState.Of(a0, "CTVPhysics").Call("VehicleWheelHandBrake", a1, a2, a3, a4); }
		internal static void TVPhysics_SetVehicleWheelParameters(CTVPhysics* a0, int a1, int a2, float a3, float a4, float a5, float a6) { NativeState.Of(a0, "CTVPhysics").SetAt("VehicleWheelParameters", a1, a2, a3, a4, a5, a6); }
		internal static float TVPhysics_GetVehicleWheelAngularVelocity(CTVPhysics* a0, int a1, int a2) { return NativeState.To<float>(NativeState.Of(a0, "CTVPhysics").GetAt("VehicleWheelAngularVelocity", a1)); }
		internal static void TVPhysics_SetHingeTorque(CTVPhysics* a0, int a1, float a2) { NativeState.Of(a0, "CTVPhysics").Set("HingeTorque", a1, a2); }
		internal static float TVPhysics_GetHingeJointRotationSpeed(CTVPhysics* a0, int a1) { return NativeState.To<float>(NativeState.Of(a0, "CTVPhysics").Get("HingeJointRotationSpeed", a1)); }
		internal static float TVPhysics_GetSliderJointPosition(CTVPhysics* a0, int a1) { return NativeState.To<float>(NativeState.Of(a0, "CTVPhysics").Get("SliderJointPosition", a1)); }
		internal static float TVPhysics_GetHingeJointAngle(CTVPhysics* a0, int a1) { return NativeState.To<float>(NativeState.Of(a0, "CTVPhysics").Get("HingeJointAngle", a1)); }
		internal static int TVPhysics_GetEventType(CTVPhysics* a0, int a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").GetAt("EventType", a1)); }
		internal static int TVPhysics_PollEvents(CTVPhysics* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").Get("PollEvents")); }
		internal static sbyte* TVPhysics_GetBodyTag(CTVPhysics* a0, int a1) { return NativeState.Str(NativeState.Of(a0, "CTVPhysics").GetAt("BodyTag", a1)); }
		internal static void TVPhysics_SetBodyTag(CTVPhysics* a0, int a1, sbyte* a2) { NativeState.Of(a0, "CTVPhysics").SetAt("BodyTag", a1, NativeState.S(a2)); }
		internal static void TVPhysics_EnableDebugInfo(CTVPhysics* a0, int a1, bool a2, int a3) { NativeState.Of(a0, "CTVPhysics").SetAt("DebugInfo", a1, a2, a3); }
		internal static void TVPhysics_RenderDebugInfo(CTVPhysics* a0, bool a1) { NativeState.Of(a0, "CTVPhysics").Call("RenderDebugInfo", a1); }
		internal static float TVPhysics_GetVehicleWheelLoad(CTVPhysics* a0, int a1, int a2) { return NativeState.To<float>(NativeState.Of(a0, "CTVPhysics").GetAt("VehicleWheelLoad", a1)); }
		internal static void TVPhysics_SimulateFixedStep(CTVPhysics* a0, float a1, float a2) { NativeState.Of(a0, "CTVPhysics").Call("SimulateFixedStep", a1, a2); }
		internal static void TVPhysics_DestroyVehicleWheel(CTVPhysics* a0, int a1, int a2) { NativeState.Of(a0, "CTVPhysics").Remove(a1); }
		internal static void TVPhysics_SetVehicleWheelTorque(CTVPhysics* a0, int a1, int a2, float a3, float a4) { NativeState.Of(a0, "CTVPhysics").SetAt("VehicleWheelTorque", a1, a2, a3, a4); }
		internal static void TVPhysics_SetVehicleWheelSteering(CTVPhysics* a0, int a1, int a2, float a3, float a4) { NativeState.Of(a0, "CTVPhysics").SetAt("VehicleWheelSteering", a1, a2, a3, a4); }
		internal static void TVPhysics_DestroyVehicle(CTVPhysics* a0, int a1) { NativeState.Of(a0, "CTVPhysics").Remove(a1); }
		internal static int TVPhysics_CreateVehicle(CTVPhysics* a0, int a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").Add("CreateVehicle", a1)); }
		internal static void TVPhysics_AddConvexHullEx(CTVPhysics* a0, int a1, CTVMesh* a2, float a3, float a4, float a5, float a6, float a7, float a8) { NativeState.Of(a0, "CTVPhysics").Call("AddConvexHullEx", a1, (System.IntPtr)a2, a3, a4, a5, a6, a7, a8); }
		internal static void TVPhysics_AddConvexHull(CTVPhysics* a0, int a1, CTVMesh* a2) { NativeState.Of(a0, "CTVPhysics").Call("AddConvexHull", a1, (System.IntPtr)a2); }
		internal static void TVPhysics_AddConeEx(CTVPhysics* a0, int a1, float a2, float a3, float a4, float a5, float a6, float a7, float a8, float a9) { NativeState.Of(a0, "CTVPhysics").Call("AddConeEx", a1, a2, a3, a4, a5, a6, a7, a8, a9); }
		internal static void TVPhysics_AddCone(CTVPhysics* a0, int a1, float a2, float a3) { NativeState.Of(a0, "CTVPhysics").Call("AddCone", a1, a2, a3); }
		internal static void TVPhysics_AddCylinderEx(CTVPhysics* a0, int a1, float a2, float a3, float a4, float a5, float a6, float a7, float a8, float a9) { NativeState.Of(a0, "CTVPhysics").Call("AddCylinderEx", a1, a2, a3, a4, a5, a6, a7, a8, a9); }
		internal static void TVPhysics_AddCylinder(CTVPhysics* a0, int a1, float a2, float a3) { NativeState.Of(a0, "CTVPhysics").Call("AddCylinder", a1, a2, a3); }
		internal static void TVPhysics_SetHingeJointMotor(CTVPhysics* a0, int a1, bool a2, bool a3, float a4, float a5, float a6) { NativeState.Of(a0, "CTVPhysics").Set("HingeJointMotor", a1, a2, a3, a4, a5, a6); }
		internal static void TVPhysics_AddSphereEx(CTVPhysics* a0, int a1, float a2, float a3, float a4, float a5, float a6, float a7, float a8) { NativeState.Of(a0, "CTVPhysics").Call("AddSphereEx", a1, a2, a3, a4, a5, a6, a7, a8); }
		internal static void TVPhysics_AddMeshEx(CTVPhysics* a0, int a1, CTVMesh* a2, cCONST_TV_PHYSICSBODY_BOUNDING a3, float a4, float a5, float a6, float a7, float a8, float a9) { NativeState.Of(a0, "CTVPhysics").Call("AddMeshEx", a1, (System.IntPtr)a2, a3, a4, a5, a6, a7, a8, a9); }
		internal static int TVPhysics_CreateMeshBody(CTVPhysics* a0, float a1, CTVMesh* a2, cCONST_TV_PHYSICSBODY_BOUNDING a3, bool a4) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").Add("CreateMeshBody", a1, (System.IntPtr)a2, a3, a4)); }
		internal static void TVPhysics_SetBodyRotation(CTVPhysics* a0, int a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVPhysics").SetAt("BodyRotation", a1, a2, a3, a4); }
		internal static int TVPhysics_GetMaterialGroupByName(CTVPhysics* a0, sbyte* a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").Get("MaterialGroupByName", NativeState.S(a1))); }
		internal static bool TVPhysics_IsJointBroken(CTVPhysics* a0, int a1) { return NativeState.To<bool>(NativeState.Of(a0, "CTVPhysics").GetAt("JointBroken", a1)); }
		internal static bool TVPhysics_IsBodyFrozen(CTVPhysics* a0, int a1) { return NativeState.To<bool>(NativeState.Of(a0, "CTVPhysics").GetAt("BodyFrozen", a1)); }
		internal static void TVPhysics_SetAutoFreeze(CTVPhysics* a0, int a1, bool a2, float a3, float a4, int a5) { NativeState.Of(a0, "CTVPhysics").SetAt("AutoFreeze", a1, a2, a3, a4, a5); }
		internal static int TVPhysics_CreateStaticTerrainBody(CTVPhysics* a0, CTVLandscape* a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").Add("CreateStaticTerrainBody", (System.IntPtr)a1)); }
		internal static int TVPhysics_CreateAutoRagdoll(CTVPhysics* a0, CTVActor* a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").Add("CreateAutoRagdoll", (System.IntPtr)a1)); }
		internal static int TVPhysics_GetBodyMaterialGroup(CTVPhysics* a0, int a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").GetAt("BodyMaterialGroup", a1)); }
		internal static void TVPhysics_SetBodyMaterialGroup(CTVPhysics* a0, int a1, int a2) { NativeState.Of(a0, "CTVPhysics").SetAt("BodyMaterialGroup", a1, a2); }
		internal static void TVPhysics_SetMaterialInteractionEvents(CTVPhysics* a0, int a1, int a2, bool a3, bool a4, bool a5) { NativeState.Of(a0, "CTVPhysics").Set("MaterialInteractionEvents", a1, a2, a3, a4, a5); }
		internal static void TVPhysics_SetMaterialInteractionCollision(CTVPhysics* a0, int a1, int a2, bool a3) { NativeState.Of(a0, "CTVPhysics").Set("MaterialInteractionCollision", a1, a2, a3); }
		internal static void TVPhysics_SetMaterialInteractionBounciness(CTVPhysics* a0, int a1, int a2, float a3) { NativeState.Of(a0, "CTVPhysics").Set("MaterialInteractionBounciness", a1, a2, a3); }
		internal static void TVPhysics_SetMaterialInteractionFriction(CTVPhysics* a0, int a1, int a2, float a3, float a4) { NativeState.Of(a0, "CTVPhysics").Set("MaterialInteractionFriction", a1, a2, a3, a4); }
		internal static void TVPhysics_SetMaterialInteractionSoftness(CTVPhysics* a0, int a1, int a2, float a3) { NativeState.Of(a0, "CTVPhysics").Set("MaterialInteractionSoftness", a1, a2, a3); }
		internal static int TVPhysics_GetDefaultMaterialGroup(CTVPhysics* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").Get("DefaultMaterialGroup")); }
		internal static int TVPhysics_CreateMaterialGroup(CTVPhysics* a0, sbyte* a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").Add("CreateMaterialGroup", NativeState.S(a1))); }
		internal static void TVPhysics_DestroyBody(CTVPhysics* a0, int a1, bool a2) { NativeState.Of(a0, "CTVPhysics").Remove(a1); }
		internal static void TVPhysics_DestroyJoint(CTVPhysics* a0, int a1) { NativeState.Of(a0, "CTVPhysics").Remove(a1); }
		internal static void TVPhysics_SetJointBreakage(CTVPhysics* a0, int a1, bool a2, float a3, bool a4) { NativeState.Of(a0, "CTVPhysics").SetAt("JointBreakage", a1, a2, a3, a4); }
		internal static void TVPhysics_SetSliderJointLimits(CTVPhysics* a0, int a1, bool a2, float a3, float a4) { NativeState.Of(a0, "CTVPhysics").Set("SliderJointLimits", a1, a2, a3, a4); }
		internal static void TVPhysics_SetHingeJointLimits(CTVPhysics* a0, int a1, bool a2, float a3, float a4) { NativeState.Of(a0, "CTVPhysics").Set("HingeJointLimits", a1, a2, a3, a4); }
		internal static int TVPhysics_GetMemoryUsed(CTVPhysics* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").Get("MemoryUsed")); }
		internal static int TVPhysics_GetActiveBodyCount(CTVPhysics* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").Get("ActiveBodyCount")); }
		internal static int TVPhysics_CreateStaticMeshBody(CTVPhysics* a0, CTVMesh* a1, bool a2, bool a3) { return NativeState.To<int>(NativeState.Of(a0, "CTVPhysics").Add("CreateStaticMeshBody", (System.IntPtr)a1, a2, a3)); }
		internal static void TVPhysics_AddMesh(CTVPhysics* a0, int a1, CTVMesh* a2, cCONST_TV_PHYSICSBODY_BOUNDING a3, bool a4) { NativeState.Of(a0, "CTVPhysics").Call("AddMesh", a1, (System.IntPtr)a2, a3, a4); }
		internal static void TVPhysics_SetBodyMovable(CTVPhysics* a0, int a1, bool a2) { NativeState.Of(a0, "CTVPhysics").SetAt("BodyMovable", a1, a2); }
		internal static void TVPhysics_Simulate(CTVPhysics* a0, float a1) { NativeState.Of(a0, "CTVPhysics").Call("Simulate", a1); }
		internal static void TVPhysics_SetBodyInertia(CTVPhysics* a0, int a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVPhysics").SetAt("BodyInertia", a1, a2, a3, a4); }
		internal static void TVPhysics_Unload(CTVPhysics* a0) { NativeState.Of(a0, "CTVPhysics").Call("Unload"); }
		internal static int TVScreen2DText_TextureFont_Load(CTVScreen2DText* a0, sbyte* a1, bool a2, int a3) { return NativeState.To<int>(NativeState.Of(a0, "CTVScreen2DText").Add("TextureFont_Load", NativeState.S(a1), a2, a3)); }
		internal static bool TVScreen2DText_TextureFont_Save(CTVScreen2DText* a0, int a1, sbyte* a2, bool a3) { return NativeState.To<bool>(NativeState.Of(a0, "CTVScreen2DText").GetAt("TextureFont_Save", a1)); }
		internal static void TVScreen2DText_NormalFont_DrawTextUnicode(CTVScreen2DText* a0, char* a1, float a2, float a3, int a4, int a5) { NativeState.Of(a0, "CTVScreen2DText").Call("NormalFont_DrawTextUnicode", NativeState.W(a1), a2, a3, a4, a5); }
		internal static int TVScreen2DText_TextureFont_GetFontByName(CTVScreen2DText* a0, sbyte* a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVScreen2DText").Get("TextureFont_FontByName", NativeState.S(a1))); }
		internal static int TVScreen2DText_NormalFont_GetFontByName(CTVScreen2DText* a0, sbyte* a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVScreen2DText").Get("NormalFont_FontByName", NativeState.S(a1))); }
		internal static void TVScreen2DText_Action_EndText(CTVScreen2DText* a0) { NativeState.Of(a0, "CTVScreen2DText").Call("Action_EndText"); }
		internal static void TVScreen2DText_Action_BeginText(CTVScreen2DText* a0, bool a1) { NativeState.Of(a0, "CTVScreen2DText").Call("Action_BeginText", a1); }
		internal static void TVScreen2DText_Font_Delete(CTVScreen2DText* a0, int a1) { NativeState.Of(a0, "CTVScreen2DText").Call("Font_Delete", a1); }
		internal static void TVScreen2DText_Font_DeleteAll(CTVScreen2DText* a0) { NativeState.Of(a0, "CTVScreen2DText").Call("Font_DeleteAll"); }
		internal static int TVScreen2DText_TextureFont_GetTexture(CTVScreen2DText* a0, int a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVScreen2DText").GetAt("TextureFont_Texture", a1)); }
		internal static void TVScreen2DText_TextureFont_DrawTextScaled(CTVScreen2DText* a0, sbyte* a1, float a2, float a3, int a4, float a5, float a6, int a7) { NativeState.Of(a0, "CTVScreen2DText").Call("TextureFont_DrawTextScaled", NativeState.S(a1), a2, a3, a4, a5, a6, a7); }
		internal static void TVScreen2DText_TextureFont_DrawText(CTVScreen2DText* a0, sbyte* a1, float a2, float a3, int a4, int a5) { NativeState.Of(a0, "CTVScreen2DText").Call("TextureFont_DrawText", NativeState.S(a1), a2, a3, a4, a5); }
		internal static void TVScreen2DText_TextureFont_DrawBillboardText(CTVScreen2DText* a0, sbyte* a1, float a2, float a3, float a4, int a5, int a6, float a7, float a8) { NativeState.Of(a0, "CTVScreen2DText").Call("TextureFont_DrawBillboardText", NativeState.S(a1), a2, a3, a4, a5, a6, a7, a8); }
		internal static int TVScreen2DText_TextureFont_Create(CTVScreen2DText* a0, sbyte* a1, sbyte* a2, int a3, bool a4, bool a5, bool a6, bool a7, bool a8) { return NativeState.To<int>(NativeState.Of(a0, "CTVScreen2DText").Add("TextureFont_Create", NativeState.S(a1), NativeState.S(a2), a3, a4, a5, a6, a7, a8)); }
		internal static void TVScreen2DText_NormalFont_DrawText(CTVScreen2DText* a0, sbyte* a1, float a2, float a3, int a4, int a5) { NativeState.Of(a0, "CTVScreen2DText").Call("NormalFont_DrawText", NativeState.S(a1), a2, a3, a4, a5); }
		internal static int TVScreen2DText_NormalFont_Create(CTVScreen2DText* a0, sbyte* a1, sbyte* a2, int a3, bool a4, bool a5, bool a6) { return NativeState.To<int>(NativeState.Of(a0, "CTVScreen2DText").Add("NormalFont_Create", NativeState.S(a1), NativeState.S(a2), a3, a4, a5, a6)); }
		internal static int CTVGlobals_Colorkey(CTVGlobals* a0, cCONST_TV_COLORKEY a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVGlobals").Get("Colorkey", a1)); }
		internal static HWND__* CTVGlobals_CreateWindowHandle(CTVGlobals* a0) { return (HWND__*)NativeState.Ptr(NativeState.Of(a0, "CTVGlobals").Add("CreateWindowHandle"), null); }
		internal static void CTVGlobals_DestroyWindowHandle(CTVGlobals* a0, HWND__* a1) { NativeState.Of(a0, "CTVGlobals").Call("DestroyWindowHandle", (System.IntPtr)a1); }
		internal static CTVActor* CTVGlobals_GetActor(CTVGlobals* a0, sbyte* a1) { return (CTVActor*)(void*)NativeState.Of(a0, "CTVGlobals").FindObj(NativeState.S(a1), "CTVActor"); }
		internal static CTVActor* CTVGlobals_GetActorFromEntityID(CTVGlobals* a0, int a1) { return (CTVActor*)(void*)NativeState.ByIndex("CTVActor", a1); }
		internal static CTVActor* CTVGlobals_GetActorFromID(CTVGlobals* a0, int a1) { return (CTVActor*)(void*)NativeState.ByIndex("CTVActor", a1); }
		internal static CTVCamera* CTVGlobals_GetCamera(CTVGlobals* a0, sbyte* a1) { return (CTVCamera*)(void*)NativeState.Of(a0, "CTVGlobals").FindObj(NativeState.S(a1), "CTVCamera"); }
		internal static CTVCamera* CTVGlobals_GetCameraFromID(CTVGlobals* a0, int a1) { return (CTVCamera*)(void*)NativeState.ByIndex("CTVCamera", a1); }
		internal static sbyte* CTVGlobals_GetDataSourceFromFilePart(CTVGlobals* a0, sbyte* a1, int a2, int a3) { return NativeState.Str(NativeState.Of(a0, "CTVGlobals").Get("DataSourceFromFilePart", NativeState.S(a1), a2, a3)); }
		internal static sbyte* CTVGlobals_GetDataSourceFromMemory(CTVGlobals* a0, int a1, int a2) { return NativeState.Str(NativeState.Of(a0, "CTVGlobals").Get("DataSourceFromMemory", a1, a2)); }
		internal static CTVLandscape* CTVGlobals_GetLandscape(CTVGlobals* a0, sbyte* a1) { return (CTVLandscape*)(void*)NativeState.Of(a0, "CTVGlobals").FindObj(NativeState.S(a1), "CTVLandscape"); }
		internal static CTVLandscape* CTVGlobals_GetLandscapeFromID(CTVGlobals* a0, int a1) { return (CTVLandscape*)(void*)NativeState.ByIndex("CTVLandscape", a1); }
		internal static int CTVGlobals_GetLight(CTVGlobals* a0, sbyte* a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVGlobals").Get("Light", NativeState.S(a1))); }
		internal static CTVMesh* CTVGlobals_GetMesh(CTVGlobals* a0, sbyte* a1) { return (CTVMesh*)(void*)NativeState.Of(a0, "CTVGlobals").FindObj(NativeState.S(a1), "CTVMesh"); }
		internal static CTVMesh* CTVGlobals_GetMeshFromEntityID(CTVGlobals* a0, int a1) { return (CTVMesh*)(void*)NativeState.ByIndex("CTVMesh", a1); }
		internal static CTVMesh* CTVGlobals_GetMeshFromID(CTVGlobals* a0, int a1) { return (CTVMesh*)(void*)NativeState.ByIndex("CTVMesh", a1); }
		internal static CTVMiniMesh* CTVGlobals_GetMiniMesh(CTVGlobals* a0, sbyte* a1) { return (CTVMiniMesh*)(void*)NativeState.Of(a0, "CTVGlobals").FindObj(NativeState.S(a1), "CTVMiniMesh"); }
		internal static CTVMiniMesh* CTVGlobals_GetMiniMeshFromID(CTVGlobals* a0, int a1) { return (CTVMiniMesh*)(void*)NativeState.ByIndex("CTVMiniMesh", a1); }
		internal static CTVNode* CTVGlobals_GetNode(CTVGlobals* a0, sbyte* a1) { return (CTVNode*)(void*)NativeState.Of(a0, "CTVGlobals").FindObj(NativeState.S(a1), "CTVNode"); }
		internal static CTVNode* CTVGlobals_GetNodeFromID(CTVGlobals* a0, int a1) { return (CTVNode*)(void*)NativeState.ByIndex("CTVNode", a1); }
		internal static CTVParticleSystem* CTVGlobals_GetParticleSystem(CTVGlobals* a0, sbyte* a1) { return (CTVParticleSystem*)(void*)NativeState.Of(a0, "CTVGlobals").FindObj(NativeState.S(a1), "CTVParticleSystem"); }
		internal static CTVParticleSystem* CTVGlobals_GetParticleSystemFromID(CTVGlobals* a0, int a1) { return (CTVParticleSystem*)(void*)NativeState.ByIndex("CTVParticleSystem", a1); }
		internal static CTVRenderSurface* CTVGlobals_GetRenderSurface(CTVGlobals* a0, sbyte* a1) { return (CTVRenderSurface*)(void*)NativeState.Of(a0, "CTVGlobals").FindObj(NativeState.S(a1), "CTVRenderSurface"); }
		internal static CTVRenderSurface* CTVGlobals_GetRenderSurfaceFromID(CTVGlobals* a0, int a1) { return (CTVRenderSurface*)(void*)NativeState.ByIndex("CTVRenderSurface", a1); }
		internal static CTVShader* CTVGlobals_GetShader(CTVGlobals* a0, sbyte* a1) { return (CTVShader*)(void*)NativeState.Of(a0, "CTVGlobals").FindObj(NativeState.S(a1), "CTVShader"); }
		internal static CTVShader* CTVGlobals_GetShaderFromID(CTVGlobals* a0, int a1) { return (CTVShader*)(void*)NativeState.ByIndex("CTVShader", a1); }
		internal static CTVViewport* CTVGlobals_GetViewport(CTVGlobals* a0, sbyte* a1) { return (CTVViewport*)(void*)NativeState.Of(a0, "CTVGlobals").FindObj(NativeState.S(a1), "CTVViewport"); }
		internal static CTVViewport* CTVGlobals_GetViewportFromID(CTVGlobals* a0, int a1) { return (CTVViewport*)(void*)NativeState.ByIndex("CTVViewport", a1); }
		internal static void CTVGlobals_SetUserClipPlane(CTVGlobals* a0, bool a1, int a2, float a3, float a4, float a5, float a6) { NativeState.Of(a0, "CTVGlobals").Set("UserClipPlane", a1, a2, a3, a4, a5, a6); }
		internal static void CTVGraphicEffect_AdvancedGamma(CTVGraphicEffect* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVGraphicEffect").Call("AdvancedGamma", a1, a2, a3); }
		internal static void CTVGraphicEffect_ChangeGamma(CTVGraphicEffect* a0, float a1) { NativeState.Of(a0, "CTVGraphicEffect").Call("ChangeGamma", a1); }
		internal static void CTVGraphicEffect_DrawDepthOfField(CTVGraphicEffect* a0) { NativeState.Of(a0, "CTVGraphicEffect").Call("DrawDepthOfField"); }
		internal static void CTVGraphicEffect_DrawGlow(CTVGraphicEffect* a0) { NativeState.Of(a0, "CTVGraphicEffect").Call("DrawGlow"); }
		internal static void CTVGraphicEffect_DrawHDR(CTVGraphicEffect* a0) { NativeState.Of(a0, "CTVGraphicEffect").Call("DrawHDR"); }
		internal static void CTVGraphicEffect_DrawMotionBlur(CTVGraphicEffect* a0) { NativeState.Of(a0, "CTVGraphicEffect").Call("DrawMotionBlur"); }
		internal static void CTVGraphicEffect_EndRenderHDR(CTVGraphicEffect* a0) { NativeState.Of(a0, "CTVGraphicEffect").Call("EndRenderHDR"); }
		internal static void CTVGraphicEffect_EndRenderMotionBlur(CTVGraphicEffect* a0) { NativeState.Of(a0, "CTVGraphicEffect").Call("EndRenderMotionBlur"); }
		internal static bool CTVGraphicEffect_InitDepthOfField(CTVGraphicEffect* a0, int a1, CTVRenderSurface* a2) { return NativeState.To<bool>(NativeState.Of(a0, "CTVGraphicEffect").Get("InitDepthOfField", a1, (System.IntPtr)a2)); }
		internal static void CTVGraphicEffect_InitGlowEffect(CTVGraphicEffect* a0, CTVRenderSurface* a1) { NativeState.Of(a0, "CTVGraphicEffect").Call("InitGlowEffect", (System.IntPtr)a1); }
		internal static void CTVGraphicEffect_InitHDR(CTVGraphicEffect* a0, cCONST_TV_RENDERSURFACEFORMAT a1) { NativeState.Of(a0, "CTVGraphicEffect").Call("InitHDR", a1); }
		internal static void CTVGraphicEffect_InitMotionBlur(CTVGraphicEffect* a0, CTVRenderSurface* a1) { NativeState.Of(a0, "CTVGraphicEffect").Call("InitMotionBlur", (System.IntPtr)a1); }
		internal static void CTVGraphicEffect_InstantFlash(CTVGraphicEffect* a0, float a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVGraphicEffect").Call("InstantFlash", a1, a2, a3, a4); }
		internal static void CTVGraphicEffect_SetDepthOfFieldParameters(CTVGraphicEffect* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVGraphicEffect").Set("DepthOfFieldParameters", a1, a2, a3); }
		internal static void CTVGraphicEffect_SetMotionBlurCamera(CTVGraphicEffect* a0, CTVCamera* a1) { NativeState.Of(a0, "CTVGraphicEffect").Set("MotionBlurCamera", (System.IntPtr)a1); }
		internal static void CTVGraphicEffect_SetMotionBlurParameters(CTVGraphicEffect* a0, float a1) { NativeState.Of(a0, "CTVGraphicEffect").Set("MotionBlurParameters", a1); }
		internal static void CTVGraphicEffect_SetWaterReflectionBumpAnimation(CTVGraphicEffect* a0, CTVMesh* a1, bool a2, float a3, float a4) { NativeState.Of(a0, "CTVGraphicEffect").Set("WaterReflectionBumpAnimation", (System.IntPtr)a1, a2, a3, a4); }
		internal static void CTVGraphicEffect_StartRenderHDR(CTVGraphicEffect* a0) { NativeState.Of(a0, "CTVGraphicEffect").Call("StartRenderHDR"); }
		internal static void CTVGraphicEffect_StartRenderMotionBlur(CTVGraphicEffect* a0) { NativeState.Of(a0, "CTVGraphicEffect").Call("StartRenderMotionBlur"); }
		internal static void CTVGraphicEffect_StopFade(CTVGraphicEffect* a0) { NativeState.Of(a0, "CTVGraphicEffect").Call("StopFade"); }
		internal static void CTVGraphicEffect_StopFlash(CTVGraphicEffect* a0) { NativeState.Of(a0, "CTVGraphicEffect").Call("StopFlash"); }
		internal static void CTVGraphicEffect_UnloadGlowEffect(CTVGraphicEffect* a0) { NativeState.Of(a0, "CTVGraphicEffect").Call("UnloadGlowEffect"); }
		internal static void CTVGraphicEffect_UpdateDepthOfField(CTVGraphicEffect* a0) { NativeState.Of(a0, "CTVGraphicEffect").Call("UpdateDepthOfField"); }
		internal static void CTVGraphicEffect_UpdateGlow(CTVGraphicEffect* a0) { NativeState.Of(a0, "CTVGraphicEffect").Call("UpdateGlow"); }
		internal static void CTVInputEngine_ClearKeyBuffer(CTVInputEngine* a0) { NativeState.Of(a0, "CTVInputEngine").Call("ClearKeyBuffer"); }
		internal static void CTVInputEngine_EnableWindowsKey(CTVInputEngine* a0, bool a1) { NativeState.Of(a0, "CTVInputEngine").Set("WindowsKey", a1); }
		internal static void CTVInputEngine_ForceUpdate(CTVInputEngine* a0) { NativeState.Of(a0, "CTVInputEngine").Call("ForceUpdate"); }
		internal static CTVGameControllers* CTVInputEngine_GetControllers(CTVInputEngine* a0) { return (CTVGameControllers*)NativeState.Of(a0, "CTVInputEngine").GetObj("Controllers", "CTVGameControllers"); }
		internal static void CTVInputEngine_SetMousePosition(CTVInputEngine* a0, int a1, int a2) { NativeState.Of(a0, "CTVInputEngine").Set("MousePosition", a1, a2); }
		internal static void CTVInputEngine_SetMouseSensitivity(CTVInputEngine* a0, float a1) { NativeState.Of(a0, "CTVInputEngine").Set("MouseSensitivity", a1); }
		internal static void CTVInputEngine_SetRepetitionDelay(CTVInputEngine* a0, int a1, int a2) { NativeState.Of(a0, "CTVInputEngine").Set("RepetitionDelay", a1, a2); }
		internal static void* CTVInternalObjects_GetBackBuffer(CTVInternalObjects* a0) { return NativeState.Ptr(NativeState.Of(a0, "CTVInternalObjects").Get("BackBuffer"), null); }
		internal static void* CTVInternalObjects_GetD3DMesh(CTVInternalObjects* a0, int a1) { return NativeState.Ptr(NativeState.Of(a0, "CTVInternalObjects").GetAt("D3DMesh", a1), null); }
		internal static void* CTVInternalObjects_GetDevice3D(CTVInternalObjects* a0) { return NativeState.Ptr(NativeState.Of(a0, "CTVInternalObjects").Get("Device3D"), null); }
		internal static void* CTVInternalObjects_GetDirect3D(CTVInternalObjects* a0) { return NativeState.Ptr(NativeState.Of(a0, "CTVInternalObjects").Get("Direct3D"), null); }
		internal static void* CTVInternalObjects_GetDirectInput(CTVInternalObjects* a0) { return NativeState.Ptr(NativeState.Of(a0, "CTVInternalObjects").Get("DirectInput"), null); }
		internal static void* CTVInternalObjects_GetKeyboardDevice(CTVInternalObjects* a0) { return NativeState.Ptr(NativeState.Of(a0, "CTVInternalObjects").Get("KeyboardDevice"), null); }
		internal static void* CTVInternalObjects_GetMouseDevice(CTVInternalObjects* a0) { return NativeState.Ptr(NativeState.Of(a0, "CTVInternalObjects").Get("MouseDevice"), null); }
		internal static void* CTVInternalObjects_GetTexture(CTVInternalObjects* a0, int a1) { return NativeState.Ptr(NativeState.Of(a0, "CTVInternalObjects").Get("Texture", a1), null); }
		internal static int CTVInternalObjects_RegisterTexture(CTVInternalObjects* a0, IDirect3DBaseTexture9* a1, sbyte* a2) { return NativeState.To<int>(NativeState.Of(a0, "CTVInternalObjects").Get("RegisterTexture", (System.IntPtr)a1, NativeState.S(a2))); }
		internal static void CTVInternalObjects_SetCubeTexture(CTVInternalObjects* a0, int a1, IDirect3DBaseTexture9* a2) { NativeState.Of(a0, "CTVInternalObjects").SetAt("CubeTexture", a1, (System.IntPtr)a2); }
		internal static void CTVInternalObjects_SetTexture(CTVInternalObjects* a0, int a1, IDirect3DBaseTexture9* a2) { NativeState.Of(a0, "CTVInternalObjects").SetAt("Texture", a1, (System.IntPtr)a2); }
		internal static void CTVInternalObjects_SetVolumeTexture(CTVInternalObjects* a0, int a1, IDirect3DBaseTexture9* a2) { NativeState.Of(a0, "CTVInternalObjects").SetAt("VolumeTexture", a1, (System.IntPtr)a2); }
		internal static void CTVInternalObjects_Shader_Begin(CTVInternalObjects* a0, CTVShader* a1, int a2) { NativeState.Of(a0, "CTVInternalObjects").Call("Shader_Begin", (System.IntPtr)a1, a2); }
		internal static void CTVInternalObjects_Shader_End(CTVInternalObjects* a0, CTVShader* a1) { NativeState.Of(a0, "CTVInternalObjects").Call("Shader_End", (System.IntPtr)a1); }
		internal static void CTVInternalObjects_UpdateD3DMesh(CTVInternalObjects* a0, int a1) { NativeState.Of(a0, "CTVInternalObjects").Call("UpdateD3DMesh", a1); }
		internal static void DestroyCamera(CTVCamera* a0) { NativeState.Forget(a0); }
		internal static void DestroyPath(CTVPath* a0) { NativeState.Forget(a0); }
		internal static void EnablePathLooping(CTVPath* a0, bool a1) { NativeState.Of(a0, "CTVPath").Set("PathLooping", a1); }
		internal static int TVDeviceInfo_GetAdapterCount(CTVDeviceInfo* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVDeviceInfo").Get("AdapterCount")); }
		internal static int TVDeviceInfo_GetAdapterID(CTVDeviceInfo* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVDeviceInfo").Get("AdapterID")); }
		internal static sbyte* TVDeviceInfo_GetAdapterName(CTVDeviceInfo* a0) { return NativeState.Str(NativeState.Of(a0, "CTVDeviceInfo").Get("AdapterName")); }
		internal static CTVCamera* TVViewport_GetCamera(CTVViewport* a0) { return (CTVCamera*)NativeState.Of(a0, "CTVViewport").GetObj("Camera", "CTVCamera"); }
		internal static int GetCameraIndex(CTVCamera* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVCamera").Get("CameraIndex")); }
		internal static sbyte* GetCameraTag(CTVCamera* a0) { return NativeState.Str(NativeState.Of(a0, "CTVCamera").Get("CameraTag")); }
		internal static int GetCameraUserData(CTVCamera* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVCamera").Get("CameraUserData")); }
		internal static int TVDeviceInfo_GetDisplayModeCount(CTVDeviceInfo* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVDeviceInfo").Get("DisplayModeCount")); }
		internal static sbyte* TVDeviceInfo_GetDriverName(CTVDeviceInfo* a0) { return NativeState.Str(NativeState.Of(a0, "CTVDeviceInfo").Get("DriverName")); }
		internal static System.IntPtr TVViewport_GetHWND(CTVViewport* a0) { return NativeState.To<System.IntPtr>(NativeState.Of(a0, "CTVViewport").Get("HWND")); }
		internal static int TVDeviceInfo_GetMaxAnisotropy(CTVDeviceInfo* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVDeviceInfo").Get("MaxAnisotropy")); }
		internal static int TVDeviceInfo_GetMaxMRTCount(CTVDeviceInfo* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVDeviceInfo").Get("MaxMRTCount")); }
		internal static float TVDeviceInfo_GetMaxPixelShaderVersion(CTVDeviceInfo* a0) { return NativeState.To<float>(NativeState.Of(a0, "CTVDeviceInfo").Get("MaxPixelShaderVersion")); }
		internal static float TVDeviceInfo_GetMaxVertexShaderVersion(CTVDeviceInfo* a0) { return NativeState.To<float>(NativeState.Of(a0, "CTVDeviceInfo").Get("MaxVertexShaderVersion")); }
		internal static sbyte* GetName(CTVCamera* a0) { return NativeState.Str(NativeState.Of(a0, "CTVCamera").Get("Name")); }
		internal static sbyte* TVViewport_GetName(CTVViewport* a0) { return NativeState.Str(NativeState.Of(a0, "CTVViewport").Get("Name")); }
		internal static float GetPathConstantSpeedAdvance(CTVPath* a0, float a1, float a2, float a3) { return NativeState.To<float>(NativeState.Of(a0, "CTVPath").Get("PathConstantSpeedAdvance", a1, a2, a3)); }
		internal static float GetPathCurrentNode(CTVCamera* a0) { return NativeState.To<float>(NativeState.Of(a0, "CTVCamera").Get("PathCurrentNode")); }
		internal static int GetPathNodeIndex(CTVPath* a0, float a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVPath").Get("PathNodeIndex", a1)); }
		internal static cCONST_TV_PATHTYPE GetPathType(CTVPath* a0) { return (cCONST_TV_PATHTYPE)NativeState.To<int>(NativeState.Of(a0, "CTVPath").Get("PathType")); }
		internal static int TVViewport_GetViewportIndex(CTVViewport* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVViewport").Get("ViewportIndex")); }
		internal static bool TVDeviceInfo_IsAntialiasingSupported(CTVDeviceInfo* a0, cCONST_TV_MULTISAMPLE_TYPE a1, bool a2) { return NativeState.To<bool>(NativeState.Of(a0, "CTVDeviceInfo").Get("AntialiasingSupported", a1, a2)); }
		internal static bool TVDeviceInfo_IsBumpmappingSupported(CTVDeviceInfo* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVDeviceInfo").Get("BumpmappingSupported")); }
		internal static bool TVDeviceInfo_IsDepthTextureSupported(CTVDeviceInfo* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVDeviceInfo").Get("DepthTextureSupported")); }
		internal static bool TVDeviceInfo_IsDoubleSidedStencilSupported(CTVDeviceInfo* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVDeviceInfo").Get("DoubleSidedStencilSupported")); }
		internal static bool TVDeviceInfo_IsHardwareShadowmapSupported(CTVDeviceInfo* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVDeviceInfo").Get("HardwareShadowmapSupported")); }
		internal static bool TVDeviceInfo_IsPixelShaderSupported(CTVDeviceInfo* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVDeviceInfo").Get("PixelShaderSupported")); }
		internal static bool TVDeviceInfo_IsRawDepthTextureSupported(CTVDeviceInfo* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVDeviceInfo").Get("RawDepthTextureSupported")); }
		internal static bool TVDeviceInfo_IsReflectionSupported(CTVDeviceInfo* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVDeviceInfo").Get("ReflectionSupported")); }
		internal static bool TVDeviceInfo_IsRenderSurfaceFormatSupported(CTVDeviceInfo* a0, int a1) { return NativeState.To<bool>(NativeState.Of(a0, "CTVDeviceInfo").Get("RenderSurfaceFormatSupported", a1)); }
		internal static bool TVDeviceInfo_IsStencilShadowsSupported(CTVDeviceInfo* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVDeviceInfo").Get("StencilShadowsSupported")); }
		internal static bool TVDeviceInfo_IsVertexShaderSupported(CTVDeviceInfo* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVDeviceInfo").Get("VertexShaderSupported")); }
		internal static void Main_TVAtmosphere_Clouds_Create(CTVAtmosphere* a0, int a1, float a2, float a3) { NativeState.Of(a0, "CTVAtmosphere").Call("Clouds_Create", a1, a2, a3); }
		internal static void Main_TVAtmosphere_Clouds_Enable(CTVAtmosphere* a0, bool a1, int a2) { NativeState.Of(a0, "CTVAtmosphere").Set("Clouds_", a1, a2); }
		internal static void Main_TVAtmosphere_Clouds_Render(CTVAtmosphere* a0) { NativeState.Of(a0, "CTVAtmosphere").Call("Clouds_Render"); }
		internal static void Main_TVAtmosphere_Clouds_SetAlphaTest(CTVAtmosphere* a0, int a1, bool a2, int a3, bool a4) { NativeState.Of(a0, "CTVAtmosphere").Set("Clouds_AlphaTest", a1, a2, a3, a4); }
		internal static void Main_TVAtmosphere_Clouds_SetLayerAnimation(CTVAtmosphere* a0, int a1, bool a2, float a3, float a4) { NativeState.Of(a0, "CTVAtmosphere").Set("Clouds_LayerAnimation", a1, a2, a3, a4); }
		internal static void Main_TVAtmosphere_Clouds_SetLayerBlendMode(CTVAtmosphere* a0, int a1, cCONST_TV_BLENDINGMODE a2) { NativeState.Of(a0, "CTVAtmosphere").Set("Clouds_LayerBlendMode", a1, a2); }
		internal static void Main_TVAtmosphere_Clouds_SetLayerColor(CTVAtmosphere* a0, int a1, float a2, float a3, float a4, float a5) { NativeState.Of(a0, "CTVAtmosphere").Set("Clouds_LayerColor", a1, a2, a3, a4, a5); }
		internal static void Main_TVAtmosphere_Clouds_SetLayerParameters(CTVAtmosphere* a0, int a1, float a2, int a3, float a4, float a5, float a6, float a7) { NativeState.Of(a0, "CTVAtmosphere").Set("Clouds_LayerParameters", a1, a2, a3, a4, a5, a6, a7); }
		internal static void Main_TVAtmosphere_Fog_Enable(CTVAtmosphere* a0, bool a1) { NativeState.Of(a0, "CTVAtmosphere").Set("Fog_", a1); }
		internal static void Main_TVAtmosphere_Fog_GetType(CTVAtmosphere* a0, cCONST_TV_FOG* a1, cCONST_TV_FOGTYPE* a2) { NativeState.Of(a0, "CTVAtmosphere").Call("Fog_GetType", (System.IntPtr)a1, (System.IntPtr)a2); }
		internal static bool Main_TVAtmosphere_Fog_IsEnabled(CTVAtmosphere* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVAtmosphere").Get("Fog_")); }
		internal static void Main_TVAtmosphere_Fog_SetColor(CTVAtmosphere* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVAtmosphere").Set("Fog_Color", a1, a2, a3); }
		internal static void Main_TVAtmosphere_Fog_SetParameters(CTVAtmosphere* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVAtmosphere").Set("Fog_Parameters", a1, a2, a3); }
		internal static void Main_TVAtmosphere_Fog_SetType(CTVAtmosphere* a0, cCONST_TV_FOG a1, cCONST_TV_FOGTYPE a2) { NativeState.Of(a0, "CTVAtmosphere").Set("Fog_Type", a1, a2); }
		internal static void Main_TVAtmosphere_LensFlare_Enable(CTVAtmosphere* a0, bool a1) { NativeState.Of(a0, "CTVAtmosphere").Set("LensFlare_", a1); }
		internal static void Main_TVAtmosphere_LensFlare_SetLensNumber(CTVAtmosphere* a0, int a1) { NativeState.Of(a0, "CTVAtmosphere").Set("LensFlare_LensNumber", a1); }
		internal static void Main_TVAtmosphere_LensFlare_SetLensParams(CTVAtmosphere* a0, int a1, int a2, float a3, float a4, int a5, int a6) { NativeState.Of(a0, "CTVAtmosphere").SetAt("LensFlare_LensParams", a1, a2, a3, a4, a5, a6); }
		internal static void Main_TVAtmosphere_Rain_Enable(CTVAtmosphere* a0, bool a1) { NativeState.Of(a0, "CTVAtmosphere").Set("Rain_", a1); }
		internal static CTVParticleSystem* Main_TVAtmosphere_Rain_GetParticleSystem(CTVAtmosphere* a0) { return (CTVParticleSystem*)NativeState.Of(a0, "CTVAtmosphere").GetObj("Rain_ParticleSystem", "CTVParticleSystem"); }
		internal static void Main_TVAtmosphere_Rain_Init(CTVAtmosphere* a0, float a1, int a2, float a3, float a4, float a5, float a6, float a7, float a8, float a9, int a10, float a11) { NativeState.Of(a0, "CTVAtmosphere").Call("Rain_Init", a1, a2, a3, a4, a5, a6, a7, a8, a9, a10, a11); }
		internal static void Main_TVAtmosphere_Rain_Render(CTVAtmosphere* a0) { NativeState.Of(a0, "CTVAtmosphere").Call("Rain_Render"); }
		internal static void Main_TVAtmosphere_Render(CTVAtmosphere* a0) { NativeState.Of(a0, "CTVAtmosphere").Call("Render"); }
		internal static void Main_TVAtmosphere_SkyBox_Enable(CTVAtmosphere* a0, bool a1) { NativeState.Of(a0, "CTVAtmosphere").Set("SkyBox_", a1); }
		internal static float Main_TVAtmosphere_SkyBox_GetVerticalOffset(CTVAtmosphere* a0) { return NativeState.To<float>(NativeState.Of(a0, "CTVAtmosphere").Get("SkyBox_VerticalOffset")); }
		internal static bool Main_TVAtmosphere_SkyBox_IsEnabled(CTVAtmosphere* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVAtmosphere").Get("SkyBox_")); }
		internal static void Main_TVAtmosphere_SkyBox_Render(CTVAtmosphere* a0) { NativeState.Of(a0, "CTVAtmosphere").Call("SkyBox_Render"); }
		internal static void Main_TVAtmosphere_SkyBox_SetColor(CTVAtmosphere* a0, float a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVAtmosphere").Set("SkyBox_Color", a1, a2, a3, a4); }
		internal static void Main_TVAtmosphere_SkyBox_SetDepthWrite(CTVAtmosphere* a0, bool a1) { NativeState.Of(a0, "CTVAtmosphere").Set("SkyBox_DepthWrite", a1); }
		internal static void Main_TVAtmosphere_SkyBox_SetRotation(CTVAtmosphere* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVAtmosphere").Set("SkyBox_Rotation", a1, a2, a3); }
		internal static void Main_TVAtmosphere_SkyBox_SetScale(CTVAtmosphere* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVAtmosphere").Set("SkyBox_Scale", a1, a2, a3); }
		internal static void Main_TVAtmosphere_SkyBox_SetTexture(CTVAtmosphere* a0, int a1, int a2, int a3, int a4, int a5, int a6) { NativeState.Of(a0, "CTVAtmosphere").Set("SkyBox_Texture", a1, a2, a3, a4, a5, a6); }
		internal static void Main_TVAtmosphere_SkyBox_SetVerticalOffset(CTVAtmosphere* a0, float a1) { NativeState.Of(a0, "CTVAtmosphere").Set("SkyBox_VerticalOffset", a1); }
		internal static void Main_TVAtmosphere_SkySphere_Enable(CTVAtmosphere* a0, bool a1) { NativeState.Of(a0, "CTVAtmosphere").Set("SkySphere_", a1); }
		internal static int Main_TVAtmosphere_SkySphere_GetPolyCount(CTVAtmosphere* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVAtmosphere").Get("SkySphere_PolyCount")); }
		internal static int Main_TVAtmosphere_SkySphere_GetTexture(CTVAtmosphere* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVAtmosphere").Get("SkySphere_Texture")); }
		internal static float Main_TVAtmosphere_SkySphere_GetVerticalOffset(CTVAtmosphere* a0) { return NativeState.To<float>(NativeState.Of(a0, "CTVAtmosphere").Get("SkySphere_VerticalOffset")); }
		internal static bool Main_TVAtmosphere_SkySphere_IsEnabled(CTVAtmosphere* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVAtmosphere").Get("SkySphere_")); }
		internal static bool Main_TVAtmosphere_SkySphere_IsHemiSphere(CTVAtmosphere* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVAtmosphere").Get("SkySphere_HemiSphere")); }
		internal static void Main_TVAtmosphere_SkySphere_Render(CTVAtmosphere* a0) { NativeState.Of(a0, "CTVAtmosphere").Call("SkySphere_Render"); }
		internal static void Main_TVAtmosphere_SkySphere_SetColor(CTVAtmosphere* a0, float a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVAtmosphere").Set("SkySphere_Color", a1, a2, a3, a4); }
		internal static void Main_TVAtmosphere_SkySphere_SetDepthWrite(CTVAtmosphere* a0, bool a1) { NativeState.Of(a0, "CTVAtmosphere").Set("SkySphere_DepthWrite", a1); }
		internal static void Main_TVAtmosphere_SkySphere_SetParameters(CTVAtmosphere* a0, bool a1) { NativeState.Of(a0, "CTVAtmosphere").Set("SkySphere_Parameters", a1); }
		internal static void Main_TVAtmosphere_SkySphere_SetPolyCount(CTVAtmosphere* a0, int a1) { NativeState.Of(a0, "CTVAtmosphere").Set("SkySphere_PolyCount", a1); }
		internal static void Main_TVAtmosphere_SkySphere_SetRadius(CTVAtmosphere* a0, float a1) { NativeState.Of(a0, "CTVAtmosphere").Set("SkySphere_Radius", a1); }
		internal static void Main_TVAtmosphere_SkySphere_SetRotation(CTVAtmosphere* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVAtmosphere").Set("SkySphere_Rotation", a1, a2, a3); }
		internal static void Main_TVAtmosphere_SkySphere_SetScale(CTVAtmosphere* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVAtmosphere").Set("SkySphere_Scale", a1, a2, a3); }
		internal static void Main_TVAtmosphere_SkySphere_SetTexture(CTVAtmosphere* a0, int a1) { NativeState.Of(a0, "CTVAtmosphere").Set("SkySphere_Texture", a1); }
		internal static void Main_TVAtmosphere_SkySphere_SetVerticalOffset(CTVAtmosphere* a0, float a1) { NativeState.Of(a0, "CTVAtmosphere").Set("SkySphere_VerticalOffset", a1); }
		internal static void Main_TVAtmosphere_Sun_Enable(CTVAtmosphere* a0, bool a1) { NativeState.Of(a0, "CTVAtmosphere").Set("Sun_", a1); }
		internal static void Main_TVAtmosphere_Sun_SetBillboardSize(CTVAtmosphere* a0, float a1) { NativeState.Of(a0, "CTVAtmosphere").Set("Sun_BillboardSize", a1); }
		internal static void Main_TVAtmosphere_Sun_SetBlendingMode(CTVAtmosphere* a0, cCONST_TV_BLENDINGMODE a1) { NativeState.Of(a0, "CTVAtmosphere").Set("Sun_BlendingMode", a1); }
		internal static void Main_TVAtmosphere_Sun_SetColor(CTVAtmosphere* a0, float a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVAtmosphere").Set("Sun_Color", a1, a2, a3, a4); }
		internal static void Main_TVAtmosphere_Sun_SetPosition(CTVAtmosphere* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVAtmosphere").Set("Sun_Position", a1, a2, a3); }
		internal static void Main_TVAtmosphere_Sun_SetTexture(CTVAtmosphere* a0, int a1) { NativeState.Of(a0, "CTVAtmosphere").Set("Sun_Texture", a1); }
		internal static CTVCamera* Main_TVCameraFactory_CreateCamera(CTVCameraFactory* a0, sbyte* a1) { return (CTVCamera*)NativeState.Of(a0, "CTVCameraFactory").Make("CreateCamera", "CTVCamera", NativeState.S(a1)); }
		internal static int Main_TVCameraFactory_GetActiveCount(CTVCameraFactory* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVCameraFactory").Get("ActiveCount")); }
		internal static CTVCamera* Main_TVCameraFactory_GetCamera(CTVCameraFactory* a0, int a1) { return (CTVCamera*)NativeState.Ptr(NativeState.Of(a0, "CTVCameraFactory").Get("Camera", a1), null); }
		internal static CTVCamera* Main_TVCameraFactory_GetCameraByName(CTVCameraFactory* a0, sbyte* a1) { return (CTVCamera*)(void*)NativeState.Of(a0, "CTVCameraFactory").FindObj(NativeState.S(a1), "CTVCamera"); }
		internal static int Main_TVCameraFactory_GetCount(CTVCameraFactory* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVCameraFactory").Get("Count")); }
		internal static CTVCamera* Main_TVCameraFactory_GetDefaultCamera(CTVCameraFactory* a0) { return (CTVCamera*)NativeState.Of(a0, "CTVCameraFactory").GetObj("DefaultCamera", "CTVCamera"); }
		internal static void Main_TVCameraFactory_RemoveCamera(CTVCameraFactory* a0, CTVCamera* a1) { NativeState.Of(a0, "CTVCameraFactory").Call("RemoveCamera", (System.IntPtr)a1); }
		internal static void MoveCameraRelative(CTVCamera* a0, float a1, float a2, float a3, bool a4) { NativeState.Of(a0, "CTVCamera").Call("MoveCameraRelative", a1, a2, a3, a4); }
		internal static void ResetPath(CTVPath* a0) { NativeState.Of(a0, "CTVPath").Call("ResetPath"); }
		internal static void ResetPath(CTVCamera* a0, float a1) { NativeState.Of(a0, "CTVCamera").Call("ResetPath", a1); }
		internal static void TVViewport_Resize(CTVViewport* a0) { NativeState.Of(a0, "CTVViewport").Call("Resize"); }
		internal static void RotateAroundMesh(CTVCamera* a0, CTVMesh* a1, bool a2, float a3, float a4, float a5) { NativeState.Of(a0, "CTVCamera").Call("RotateAroundMesh", (System.IntPtr)a1, a2, a3, a4, a5); }
		internal static void RotateCameraX(CTVCamera* a0, float a1, bool a2) { NativeState.Of(a0, "CTVCamera").Call("RotateCameraX", a1, a2); }
		internal static void RotateCameraY(CTVCamera* a0, float a1, bool a2) { NativeState.Of(a0, "CTVCamera").Call("RotateCameraY", a1, a2); }
		internal static void RotateCameraZ(CTVCamera* a0, float a1, bool a2) { NativeState.Of(a0, "CTVCamera").Call("RotateCameraZ", a1, a2); }
		internal static void TVViewport_SetAutoResize(CTVViewport* a0, bool a1) { NativeState.Of(a0, "CTVViewport").Set("AutoResize", a1); }
		internal static void TVViewport_SetBackgroundColor(CTVViewport* a0, int a1) { NativeState.Of(a0, "CTVViewport").Set("BackgroundColor", a1); }
		internal static void TVViewport_SetCamera(CTVViewport* a0, CTVCamera* a1) { NativeState.Of(a0, "CTVViewport").Set("Camera", (System.IntPtr)a1); }
		internal static void SetCameraCustomAspectRatio(CTVCamera* a0, float a1) { NativeState.Of(a0, "CTVCamera").Set("CameraCustomAspectRatio", a1); }
		internal static void SetCameraIndex(CTVCamera* a0, int a1) { NativeState.Of(a0, "CTVCamera").Set("CameraIndex", a1); }
		internal static void SetCameraParent(CTVCamera* a0, cCONST_TV_NODETYPE a1, int a2, int a3) { NativeState.Of(a0, "CTVCamera").Set("CameraParent", a1, a2, a3); }
		internal static void SetCameraPath(CTVCamera* a0, CTVPath* a1, bool a2) { NativeState.Of(a0, "CTVCamera").Set("CameraPath", (System.IntPtr)a1, a2); }
		internal static void SetCameraPathSpeed(CTVCamera* a0, float a1, float a2, bool a3) { NativeState.Of(a0, "CTVCamera").Set("CameraPathSpeed", a1, a2, a3); }
		internal static void SetCameraRotation(CTVCamera* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVCamera").Set("CameraRotation", a1, a2, a3); }
		internal static void SetCameraTag(CTVCamera* a0, sbyte* a1) { NativeState.Of(a0, "CTVCamera").Set("CameraTag", NativeState.S(a1)); }
		internal static void SetCameraUserData(CTVCamera* a0, int a1) { NativeState.Of(a0, "CTVCamera").Set("CameraUserData", a1); }
		internal static void SetCameraViewFrustum(CTVCamera* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVCamera").Set("CameraViewFrustum", a1, a2, a3); }
		internal static void SetCameraViewIsometric(CTVCamera* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVCamera").Set("CameraViewIsometric", a1, a2, a3); }
		internal static void TVDeviceInfo_SetCurrentAdapter(CTVDeviceInfo* a0, int a1) { NativeState.Of(a0, "CTVDeviceInfo").Set("CurrentAdapter", a1); }
		internal static void TVViewport_SetHWND(CTVViewport* a0, HWND__* a1) { NativeState.Of(a0, "CTVViewport").Set("HWND", (System.IntPtr)a1); }
		internal static void SetName(CTVCamera* a0, sbyte* a1) { NativeState.Of(a0, "CTVCamera").Set("Name", NativeState.S(a1)); }
		internal static void SetPathType(CTVPath* a0, cCONST_TV_PATHTYPE a1) { NativeState.Of(a0, "CTVPath").Set("PathType", a1); }
		internal static void TVViewport_SetTargetArea(CTVViewport* a0, int a1, int a2, int a3, int a4) { NativeState.Of(a0, "CTVViewport").Set("TargetArea", a1, a2, a3, a4); }
		internal static void TVViewport_SetViewportIndex(CTVViewport* a0, int a1) { NativeState.Of(a0, "CTVViewport").Set("ViewportIndex", a1); }
		internal static void TVEngine_AddSearchDirectory(CTVEngine* a0, sbyte* a1) { NativeState.Of(a0, "CTVEngine").Call("AddSearchDirectory", NativeState.S(a1)); }
		internal static void TVEngine_AddToLog(CTVEngine* a0, sbyte* a1) { NativeState.Of(a0, "CTVEngine").Call("AddToLog", NativeState.S(a1)); }
		internal static void TVEngine_AllowMultithreading(CTVEngine* a0, bool a1) { NativeState.Of(a0, "CTVEngine").Call("AllowMultithreading", a1); }
		internal static void TVEngine_ClearDepthBuffer(CTVEngine* a0) { NativeState.Of(a0, "CTVEngine").Call("ClearDepthBuffer"); }
		internal static void TVEngine_ClearSearchDirectories(CTVEngine* a0) { NativeState.Of(a0, "CTVEngine").Call("ClearSearchDirectories"); }
		internal static void TVEngine_DisplayFPS(CTVEngine* a0, bool a1, int a2) { NativeState.Of(a0, "CTVEngine").Call("DisplayFPS", a1, a2); }
		internal static void TVEngine_EnableProfiler(CTVEngine* a0, bool a1, bool a2) { NativeState.Of(a0, "CTVEngine").Set("Profiler", a1, a2); }
		internal static void TVEngine_EnableSmoothTime(CTVEngine* a0, bool a1, int a2) { NativeState.Of(a0, "CTVEngine").Set("SmoothTime", a1, a2); }
		internal static cCONST_TV_ANGLE TVEngine_GetAngleSystem(CTVEngine* a0) { return (cCONST_TV_ANGLE)NativeState.To<int>(NativeState.Of(a0, "CTVEngine").Get("AngleSystem")); }
		internal static cCONST_TV_SHADERMODEL TVEngine_GetInternalShaderVersion(CTVEngine* a0) { return (cCONST_TV_SHADERMODEL)NativeState.To<int>(NativeState.Of(a0, "CTVEngine").Get("InternalShaderVersion")); }
		internal static sbyte* TVEngine_GetShaderProfile(CTVEngine* a0) { return NativeState.Str(NativeState.Of(a0, "CTVEngine").Get("ShaderProfile")); }
		internal static void TVEngine_ReleaseAll(CTVEngine* a0) { NativeState.Of(a0, "CTVEngine").Call("ReleaseAll"); }
		internal static void TVEngine_RemoveSearchDirectory(CTVEngine* a0, sbyte* a1) { NativeState.Of(a0, "CTVEngine").Call("RemoveSearchDirectory", NativeState.S(a1)); }
		internal static int TVEngine_RenderToOtherHWND(CTVEngine* a0, HWND__* a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVEngine").Get("RenderToOtherHWND", (System.IntPtr)a1)); }
		internal static void TVEngine_Screenshot(CTVEngine* a0, sbyte* a1, cCONST_TV_IMAGEFORMAT a2) { NativeState.Of(a0, "CTVEngine").Call("Screenshot", NativeState.S(a1), a2); }
		internal static void TVEngine_SetAngleSystem(CTVEngine* a0, cCONST_TV_ANGLE a1) { NativeState.Of(a0, "CTVEngine").Set("AngleSystem", a1); }
		internal static void TVEngine_SetAntialiasing(CTVEngine* a0, bool a1, cCONST_TV_MULTISAMPLE_TYPE a2) { NativeState.Of(a0, "CTVEngine").Set("Antialiasing", a1, a2); }
		internal static void TVEngine_SetBackBufferCount(CTVEngine* a0, int a1) { NativeState.Of(a0, "CTVEngine").Set("BackBufferCount", a1); }
		internal static void TVEngine_SetCamera(CTVEngine* a0, CTVCamera* a1) { NativeState.Of(a0, "CTVEngine").Set("Camera", (System.IntPtr)a1); }
		internal static void TVEngine_SetDebugFile(CTVEngine* a0, sbyte* a1) { NativeState.Of(a0, "CTVEngine").Set("DebugFile", NativeState.S(a1)); }
		internal static void TVEngine_SetDebugMode(CTVEngine* a0, bool a1, bool a2, bool a3, bool a4) { NativeState.Of(a0, "CTVEngine").Set("DebugMode", a1, a2, a3, a4); }
		internal static void TVEngine_SetEffectCompileMode(CTVEngine* a0, bool a1) { NativeState.Of(a0, "CTVEngine").Set("EffectCompileMode", a1); }
		internal static void TVEngine_SetFPUPrecision(CTVEngine* a0, bool a1) { NativeState.Of(a0, "CTVEngine").Set("FPUPrecision", a1); }
		internal static void TVEngine_SetInitAdapter(CTVEngine* a0, int a1) { NativeState.Of(a0, "CTVEngine").Set("InitAdapter", a1); }
		internal static void TVEngine_SetInternalShaderVersion(CTVEngine* a0, cCONST_TV_SHADERMODEL a1) { NativeState.Of(a0, "CTVEngine").Set("InternalShaderVersion", a1); }
		internal static void TVEngine_SetLicenseFile(CTVEngine* a0, sbyte* a1) { NativeState.Of(a0, "CTVEngine").Set("LicenseFile", NativeState.S(a1)); }
		internal static void TVEngine_SetMainBufferAlpha(CTVEngine* a0, bool a1) { NativeState.Of(a0, "CTVEngine").Set("MainBufferAlpha", a1); }
		internal static void TVEngine_SetPresentWaitMode(CTVEngine* a0, bool a1) { NativeState.Of(a0, "CTVEngine").Set("PresentWaitMode", a1); }
		internal static void TVEngine_SetREFMode(CTVEngine* a0, bool a1) { NativeState.Of(a0, "CTVEngine").Set("REFMode", a1); }
		internal static void TVEngine_SetSearchDirectory(CTVEngine* a0, sbyte* a1) { NativeState.Of(a0, "CTVEngine").Set("SearchDirectory", NativeState.S(a1)); }
		internal static void TVEngine_SetViewport(CTVEngine* a0, CTVViewport* a1) { NativeState.Of(a0, "CTVEngine").Set("Viewport", (System.IntPtr)a1); }
		internal static void TVEngine_SetVSync(CTVEngine* a0, bool a1) { NativeState.Of(a0, "CTVEngine").Set("VSync", a1); }
		internal static void TVEngine_SetWatermarkParameters(CTVEngine* a0, cCONST_TV_WATERMARKPLACE a1, float a2) { NativeState.Of(a0, "CTVEngine").Set("WatermarkParameters", a1, a2); }
		internal static void TVEngine_SetWindowTitle(CTVEngine* a0, sbyte* a1) { NativeState.Of(a0, "CTVEngine").Set("WindowTitle", NativeState.S(a1)); }
		internal static void TVEngine_ShowWinCursor(CTVEngine* a0, bool a1) { NativeState.Of(a0, "CTVEngine").Call("ShowWinCursor", a1); }
		internal static void TVGameController_Destroy(CTVGameController* a0) { NativeState.Forget(a0); }
		internal static int TVGameController_GetAxisCount(CTVGameController* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVGameController").Get("AxisCount")); }
		internal static int TVGameController_GetButtonCount(CTVGameController* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVGameController").Get("ButtonCount")); }
		internal static bool TVGameController_GetButtonState(CTVGameController* a0, int a1) { return NativeState.To<bool>(NativeState.Of(a0, "CTVGameController").GetAt("ButtonState", a1)); }
		internal static int TVGameController_GetControllerSubType(CTVGameController* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVGameController").Get("ControllerSubType")); }
		internal static int TVGameController_GetControllerType(CTVGameController* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVGameController").Get("ControllerType")); }
		internal static sbyte* TVGameController_GetInstanceGUID(CTVGameController* a0) { return NativeState.Str(NativeState.Of(a0, "CTVGameController").Get("InstanceGUID")); }
		internal static sbyte* TVGameController_GetInstanceName(CTVGameController* a0) { return NativeState.Str(NativeState.Of(a0, "CTVGameController").Get("InstanceName")); }
		internal static sbyte* TVGameController_GetProductGUID(CTVGameController* a0) { return NativeState.Str(NativeState.Of(a0, "CTVGameController").Get("ProductGUID")); }
		internal static sbyte* TVGameController_GetProductName(CTVGameController* a0) { return NativeState.Str(NativeState.Of(a0, "CTVGameController").Get("ProductName")); }
		internal static bool TVGameController_Initialize(CTVGameController* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVGameController").Get("Initialize")); }
		internal static bool TVGameController_InUse(CTVGameController* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVGameController").Get("InUse")); }
		internal static bool TVGameController_IsConnected(CTVGameController* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVGameController").Get("Connected")); }
		internal static void TVGameController_Poll(CTVGameController* a0) { NativeState.Of(a0, "CTVGameController").Call("Poll"); }
		internal static void TVGameControllers_Clear(CTVGameControllers* a0) { NativeState.Of(a0, "CTVGameControllers").Call("Clear"); }
		internal static int TVGameControllers_Count(CTVGameControllers* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVGameControllers").Get("Count")); }
		internal static CTVGameController* TVGameControllers_GetController(CTVGameControllers* a0, int a1) { return (CTVGameController*)NativeState.Ptr(NativeState.Of(a0, "CTVGameControllers").Get("Controller", a1), null); }
		internal static CTVGameController* TVGameControllers_GetControllerByInstanceName(CTVGameControllers* a0, sbyte* a1) { return (CTVGameController*)(void*)NativeState.Of(a0, "CTVGameControllers").FindObj(NativeState.S(a1), "CTVGameController"); }
		internal static CTVGameController* TVGameControllers_GetControllerByName(CTVGameControllers* a0, sbyte* a1) { return (CTVGameController*)(void*)NativeState.Of(a0, "CTVGameControllers").FindObj(NativeState.S(a1), "CTVGameController"); }
		internal static CTVGameController* TVGameControllers_GetControllerByProductName(CTVGameControllers* a0, sbyte* a1) { return (CTVGameController*)(void*)NativeState.Of(a0, "CTVGameControllers").FindObj(NativeState.S(a1), "CTVGameController"); }
		internal static void TVGameControllers_GetControllers(CTVGameControllers* a0) { NativeState.Of(a0, "CTVGameControllers").Call("GetControllers"); }
		internal static CTVGameController* TVGameControllers_Item(CTVGameControllers* a0, int a1) { return (CTVGameController*)NativeState.Ptr(NativeState.Of(a0, "CTVGameControllers").Get("Item", a1), null); }
		internal static void TVGameControllers_Remove(CTVGameControllers* a0, CTVGameController* a1) { NativeState.Of(a0, "CTVGameControllers").Call("Remove", (System.IntPtr)a1); }
		internal static void TVGameControllers_RemoveEx(CTVGameControllers* a0, int a1) { NativeState.Of(a0, "CTVGameControllers").Remove(a1); }
		internal static int TVMesh_AddFace(CTVMesh* a0, int a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Add("AddFace", a1)); }
		internal static int TVMesh_AddFaceFromPoint(CTVMesh* a0, int a1, float a2, float a3, float a4, float a5, float a6, float a7, float a8, float a9, float a10, float a11, float a12, float a13, float a14, float a15, bool a16) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Add("AddFaceFromPoint", a1, a2, a3, a4, a5, a6, a7, a8, a9, a10, a11, a12, a13, a14, a15, a16)); }
		internal static int TVMesh_AddFloor(CTVMesh* a0, int a1, float a2, float a3, float a4, float a5, float a6, float a7, float a8, bool a9) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Add("AddFloor", a1, a2, a3, a4, a5, a6, a7, a8, a9)); }
		internal static int TVMesh_AddFloorGrid(CTVMesh* a0, int a1, float a2, float a3, float a4, float a5, int a6, int a7, float a8, float a9, float a10, bool a11) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Add("AddFloorGrid", a1, a2, a3, a4, a5, a6, a7, a8, a9, a10, a11)); }
		internal static int TVMesh_AddWall(CTVMesh* a0, int a1, float a2, float a3, float a4, float a5, float a6, float a7, float a8, float a9, bool a10) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Add("AddWall", a1, a2, a3, a4, a5, a6, a7, a8, a9, a10)); }
		internal static int TVMesh_AddWall2(CTVMesh* a0, int a1, float a2, float a3, float a4, float a5, float a6, float a7, float a8, float a9, float a10, float a11, bool a12) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Add("AddWall2", a1, a2, a3, a4, a5, a6, a7, a8, a9, a10, a11, a12)); }
		internal static int TVMesh_AddWall3D(CTVMesh* a0, int a1, float a2, float a3, float a4, float a5, float a6, float a7, bool a8, bool a9, float a10, float a11, float a12) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Add("AddWall3D", a1, a2, a3, a4, a5, a6, a7, a8, a9, a10, a11, a12)); }
		internal static int TVMesh_AddWallGrid(CTVMesh* a0, int a1, float a2, float a3, float a4, float a5, int a6, int a7, float a8, float a9, float a10, float a11, bool a12) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Add("AddWallGrid", a1, a2, a3, a4, a5, a6, a7, a8, a9, a10, a11, a12)); }
		internal static void TVMesh_AttachTo(CTVMesh* a0, cCONST_TV_NODETYPE a1, int a2, int a3, bool a4, bool a5) { NativeState.Of(a0, "CTVMesh").Call("AttachTo", a1, a2, a3, a4, a5); }
		internal static void TVMesh_CancelGeneration(CTVMesh* a0) { NativeState.Of(a0, "CTVMesh").Call("CancelGeneration"); }
		internal static int TVMesh_CompactMesh(CTVMesh* a0, bool a1, int a2) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Get("CompactMesh", a1, a2)); }
		internal static void TVMesh_ComputeBoundings(CTVMesh* a0) { NativeState.Of(a0, "CTVMesh").Call("ComputeBoundings"); }
		internal static void TVMesh_ComputeNormals(CTVMesh* a0) { NativeState.Of(a0, "CTVMesh").Call("ComputeNormals"); }
		internal static void TVMesh_ComputeNormalsEx(CTVMesh* a0, bool a1, float a2) { NativeState.Of(a0, "CTVMesh").Call("ComputeNormalsEx", a1, a2); }
		internal static void TVMesh_ComputeOctree(CTVMesh* a0, int a1) { NativeState.Of(a0, "CTVMesh").Call("ComputeOctree", a1); }
		internal static bool TVMesh_ComputePerPixelPRT(CTVMesh* a0, int a1, int a2, bool a3, int a4, int a5, int a6) { return NativeState.To<bool>(NativeState.Of(a0, "CTVMesh").Get("ComputePerPixelPRT", a1, a2, a3, a4, a5, a6)); }
		internal static bool TVMesh_ComputePRT(CTVMesh* a0, bool a1, int a2, int a3, int a4) { return NativeState.To<bool>(NativeState.Of(a0, "CTVMesh").Get("ComputePRT", a1, a2, a3, a4)); }
		internal static void TVMesh_ComputeTangents(CTVMesh* a0) { NativeState.Of(a0, "CTVMesh").Call("ComputeTangents"); }
		internal static void TVMesh_Create3DText(CTVMesh* a0, sbyte* a1, sbyte* a2, float a3, float a4, float a5, bool a6, bool a7) { NativeState.Of(a0, "CTVMesh").Call("Create3DText", NativeState.S(a1), NativeState.S(a2), a3, a4, a5, a6, a7); }
		internal static void TVMesh_CreateTeapot(CTVMesh* a0) { NativeState.Of(a0, "CTVMesh").Call("CreateTeapot"); }
		internal static void TVMesh_Destroy(CTVMesh* a0) { NativeState.Forget(a0); }
		internal static CTVMesh* TVMesh_Duplicate(CTVMesh* a0, sbyte* a1, bool a2) { return (CTVMesh*)NativeState.Of(a0, "CTVMesh").Duplicate(NativeState.S(a1)); }
		internal static void TVMesh_EnableFrustumCulling(CTVMesh* a0, bool a1, bool a2) { NativeState.Of(a0, "CTVMesh").Set("FrustumCulling", a1, a2); }
		internal static void TVMesh_ForceMatrixUpdate(CTVMesh* a0) { NativeState.Of(a0, "CTVMesh").Call("ForceMatrixUpdate"); }
		internal static void TVMesh_GenerateLightMap(CTVMesh* a0, int a1, int a2, float a3, bool a4) { NativeState.Of(a0, "CTVMesh").Call("GenerateLightMap", a1, a2, a3, a4); }
		internal static int TVMesh_GenerateNormalMap(CTVMesh* a0, CTVMesh* a1, bool a2, int a3, int a4, bool a5, bool a6, float a7) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Get("GenerateNormalMap", (System.IntPtr)a1, a2, a3, a4, a5, a6, a7)); }
		internal static void TVMesh_GenerateUV(CTVMesh* a0, int a1, int a2, int a3, int a4) { NativeState.Of(a0, "CTVMesh").Call("GenerateUV", a1, a2, a3, a4); }
		internal static cCONST_TV_CULLING TVMesh_GetCullMode(CTVMesh* a0) { return (cCONST_TV_CULLING)NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Get("CullMode")); }
		internal static bool TVMesh_GetGroupEnable(CTVMesh* a0, int a1) { return NativeState.To<bool>(NativeState.Of(a0, "CTVMesh").Get("Group", a1)); }
		internal static int TVMesh_GetGroupFromName(CTVMesh* a0, sbyte* a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Get("GroupFromName", NativeState.S(a1))); }
		internal static int TVMesh_GetGroupFromVertex(CTVMesh* a0, int a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Get("GroupFromVertex", a1)); }
		internal static sbyte* TVMesh_GetGroupName(CTVMesh* a0, int a1) { return NativeState.Str(NativeState.Of(a0, "CTVMesh").Get("GroupName", a1)); }
		internal static int TVMesh_GetGroupsNumber(CTVMesh* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Get("GroupsNumber")); }
		internal static cCONST_TV_LIGHTINGMODE TVMesh_GetLightingMode(CTVMesh* a0) { return (cCONST_TV_LIGHTINGMODE)NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Get("LightingMode")); }
		internal static int TVMesh_GetMaterial(CTVMesh* a0, int a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Get("Material", a1)); }
		internal static float TVMesh_GetNormalMapGenerationProgress(CTVMesh* a0) { return NativeState.To<float>(NativeState.Of(a0, "CTVMesh").Get("NormalMapGenerationProgress")); }
		internal static float TVMesh_GetPathCurrentNode(CTVMesh* a0) { return NativeState.To<float>(NativeState.Of(a0, "CTVMesh").Get("PathCurrentNode")); }
		internal static float TVMesh_GetPRTComputationProgress(CTVMesh* a0) { return NativeState.To<float>(NativeState.Of(a0, "CTVMesh").Get("PRTComputationProgress")); }
		internal static CTVShader* TVMesh_GetShader(CTVMesh* a0, int a1) { return (CTVShader*)NativeState.Ptr(NativeState.Of(a0, "CTVMesh").Get("Shader", a1), null); }
		internal static sbyte* TVMesh_GetTag(CTVMesh* a0) { return NativeState.Str(NativeState.Of(a0, "CTVMesh").Get("Tag")); }
		internal static int TVMesh_GetTexture(CTVMesh* a0, int a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Get("Texture", a1)); }
		internal static int TVMesh_GetTextureEx(CTVMesh* a0, int a1, int a2) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Get("TextureEx", a1, a2)); }
		internal static int TVMesh_GetTriangleCountEx(CTVMesh* a0, int a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Get("TriangleCountEx", a1)); }
		internal static int TVMesh_GetUserData(CTVMesh* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Get("UserData")); }
		internal static int TVMesh_GetVertexCountEx(CTVMesh* a0, int a1) { return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Get("VertexCountEx", a1)); }
		internal static void TVMesh_InvertNormals(CTVMesh* a0) { NativeState.Of(a0, "CTVMesh").Call("InvertNormals"); }
		internal static bool TVMesh_IsComputingPRT(CTVMesh* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVMesh").Get("ComputingPRT")); }
		internal static bool TVMesh_IsGeneratingNormalMap(CTVMesh* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVMesh").Get("GeneratingNormalMap")); }
		internal static bool TVMesh_IsVisible(CTVMesh* a0) { return NativeState.To<bool>(NativeState.Of(a0, "CTVMesh").Get("Visible")); }
		internal static bool TVMesh_LoadTVM(CTVMesh* a0, sbyte* a1, bool a2, bool a3) { if (!NativeState.Of(a0, "CTVMesh").LoadFrom(NativeState.S(a1))) return false; return true; }
		internal static bool TVMesh_LoadXFile(CTVMesh* a0, sbyte* a1, bool a2, bool a3) { if (!NativeState.Of(a0, "CTVMesh").LoadFrom(NativeState.S(a1))) return false; return true; }
		internal static void TVMesh_MoveRelative(CTVMesh* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVMesh").Call("MoveRelative", a1, a2, a3); }
		internal static void TVMesh_ResetMesh(CTVMesh* a0) { NativeState.Of(a0, "CTVMesh").Call("ResetMesh"); }
		internal static void TVMesh_ResetPath(CTVMesh* a0, float a1) { NativeState.Of(a0, "CTVMesh").Call("ResetPath", a1); }
		internal static void TVMesh_RotateX(CTVMesh* a0, float a1, bool a2) { NativeState.Of(a0, "CTVMesh").Call("RotateX", a1, a2); }
		internal static void TVMesh_RotateY(CTVMesh* a0, float a1, bool a2) { NativeState.Of(a0, "CTVMesh").Call("RotateY", a1, a2); }
		internal static void TVMesh_RotateZ(CTVMesh* a0, float a1, bool a2) { NativeState.Of(a0, "CTVMesh").Call("RotateZ", a1, a2); }
		internal static bool TVMesh_SaveTVM(CTVMesh* a0, sbyte* a1) { bool ok = NativeState.Of(a0, "CTVMesh").SaveTo(NativeState.S(a1)); return ok; }
		internal static void TVMesh_SetAlphaTest(CTVMesh* a0, bool a1, int a2, bool a3, int a4) { NativeState.Of(a0, "CTVMesh").Set("AlphaTest", a1, a2, a3, a4); }
		internal static void TVMesh_SetAlphaToCoverage(CTVMesh* a0, bool a1, int a2) { NativeState.Of(a0, "CTVMesh").Set("AlphaToCoverage", a1, a2); }
		internal static void TVMesh_SetAttachMode(CTVMesh* a0, bool a1, bool a2) { NativeState.Of(a0, "CTVMesh").Set("AttachMode", a1, a2); }
		internal static void TVMesh_SetBillboardType(CTVMesh* a0, cCONST_TV_BILLBOARDTYPE a1) { NativeState.Of(a0, "CTVMesh").Set("BillboardType", a1); }
		internal static void TVMesh_SetBlendingMode(CTVMesh* a0, cCONST_TV_BLENDINGMODE a1, int a2) { NativeState.Of(a0, "CTVMesh").Set("BlendingMode", a1, a2); }
		internal static void TVMesh_SetBlendingModeEx(CTVMesh* a0, cCONST_TV_BLENDEX a1, cCONST_TV_BLENDEX a2, int a3) { NativeState.Of(a0, "CTVMesh").Set("BlendingModeEx", a1, a2, a3); }
		internal static void TVMesh_SetCollisionEnable(CTVMesh* a0, bool a1, int a2, cCONST_TV_TESTTYPE a3) { NativeState.Of(a0, "CTVMesh").Set("Collision", a1, a2, a3); }
		internal static void TVMesh_SetCollisionUVSet(CTVMesh* a0, int a1) { NativeState.Of(a0, "CTVMesh").Set("CollisionUVSet", a1); }
		internal static void TVMesh_SetColor(CTVMesh* a0, int a1, bool a2) { NativeState.Of(a0, "CTVMesh").Set("Color", a1, a2); }
		internal static void TVMesh_SetCullMode(CTVMesh* a0, cCONST_TV_CULLING a1) { NativeState.Of(a0, "CTVMesh").Set("CullMode", a1); }
		internal static void TVMesh_SetGroupEnable(CTVMesh* a0, int a1, bool a2) { NativeState.Of(a0, "CTVMesh").Set("Group", a1, a2); }
		internal static void TVMesh_SetGroupName(CTVMesh* a0, int a1, sbyte* a2) { NativeState.Of(a0, "CTVMesh").Set("GroupName", a1, NativeState.S(a2)); }
		internal static void TVMesh_SetLightingMode(CTVMesh* a0, cCONST_TV_LIGHTINGMODE a1, int a2, int a3) { NativeState.Of(a0, "CTVMesh").Set("LightingMode", a1, a2, a3); }
		internal static void TVMesh_SetMaterial(CTVMesh* a0, int a1, int a2) { NativeState.Of(a0, "CTVMesh").SetAt("Material", a1, a2); }
		internal static void TVMesh_SetMeshCenter(CTVMesh* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVMesh").Set("MeshCenter", a1, a2, a3); }
		internal static bool TVMesh_SetMeshFormat(CTVMesh* a0, int a1) { NativeState.Of(a0, "CTVMesh").Set("MeshFormat", a1); return NativeState.To<bool>(NativeState.Of(a0, "CTVMesh").Get("MeshFormat")); }
		internal static void TVMesh_SetOverlay(CTVMesh* a0, bool a1) { NativeState.Of(a0, "CTVMesh").Set("Overlay", a1); }
		internal static void TVMesh_SetParent(CTVMesh* a0, cCONST_TV_NODETYPE a1, int a2, int a3) { NativeState.Of(a0, "CTVMesh").Set("Parent", a1, a2, a3); }
		internal static void TVMesh_SetParentEx(CTVMesh* a0, cCONST_TV_NODETYPE a1, int a2, int a3, float a4, float a5, float a6, float a7, float a8, float a9, bool a10) { NativeState.Of(a0, "CTVMesh").Set("ParentEx", a1, a2, a3, a4, a5, a6, a7, a8, a9, a10); }
		internal static void TVMesh_SetPath(CTVMesh* a0, CTVPath* a1, bool a2) { NativeState.Of(a0, "CTVMesh").Set("Path", (System.IntPtr)a1, a2); }
		internal static void TVMesh_SetPathSpeed(CTVMesh* a0, float a1, bool a2) { NativeState.Of(a0, "CTVMesh").Set("PathSpeed", a1, a2); }
		internal static void TVMesh_SetPointParameters(CTVMesh* a0, bool a1, bool a2, float a3) { NativeState.Of(a0, "CTVMesh").Set("PointParameters", a1, a2, a3); }
		internal static void TVMesh_SetPosition(CTVMesh* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVMesh").Set("Position", a1, a2, a3); }
		internal static void TVMesh_SetPrimitiveType(CTVMesh* a0, cCONST_TV_PRIMITIVETYPE a1) { NativeState.Of(a0, "CTVMesh").Set("PrimitiveType", a1); }
		internal static void TVMesh_SetRotation(CTVMesh* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVMesh").Set("Rotation", a1, a2, a3); }
		internal static void TVMesh_SetScale(CTVMesh* a0, float a1, float a2, float a3) { NativeState.Of(a0, "CTVMesh").Set("Scale", a1, a2, a3); }
		internal static bool TVMesh_SetShader(CTVMesh* a0, CTVShader* a1) { NativeState.Of(a0, "CTVMesh").Set("Shader", (System.IntPtr)a1); return NativeState.To<bool>(NativeState.Of(a0, "CTVMesh").Get("Shader")); }
		internal static bool TVMesh_SetShaderEx(CTVMesh* a0, CTVShader* a1, bool a2, int a3) { NativeState.Of(a0, "CTVMesh").Set("ShaderEx", (System.IntPtr)a1, a2, a3); return NativeState.To<bool>(NativeState.Of(a0, "CTVMesh").Get("ShaderEx")); }
		internal static void TVMesh_SetShadowCast(CTVMesh* a0, bool a1, bool a2) { NativeState.Of(a0, "CTVMesh").Set("ShadowCast", a1, a2); }
		internal static void TVMesh_SetSphereMapping(CTVMesh* a0, bool a1, int a2, int a3, int a4) { NativeState.Of(a0, "CTVMesh").Set("SphereMapping", a1, a2, a3, a4); }
		internal static void TVMesh_SetTag(CTVMesh* a0, sbyte* a1) { NativeState.Of(a0, "CTVMesh").Set("Tag", NativeState.S(a1)); }
		internal static void TVMesh_SetTangentParameters(CTVMesh* a0, float a1, float a2, bool a3) { NativeState.Of(a0, "CTVMesh").Set("TangentParameters", a1, a2, a3); }
		internal static void TVMesh_SetTexture(CTVMesh* a0, int a1, int a2) { NativeState.Of(a0, "CTVMesh").Set("Texture", a1, a2); }
		internal static void TVMesh_SetTextureClamping(CTVMesh* a0, bool a1) { NativeState.Of(a0, "CTVMesh").Set("TextureClamping", a1); }
		internal static void TVMesh_SetTextureEx(CTVMesh* a0, int a1, int a2, int a3) { NativeState.Of(a0, "CTVMesh").Set("TextureEx", a1, a2, a3); }
		internal static void TVMesh_SetTextureLayer(CTVMesh* a0, int a1, int a2, int a3) { NativeState.Of(a0, "CTVMesh").Set("TextureLayer", a1, a2, a3); }
		internal static void TVMesh_SetTextureModEnable(CTVMesh* a0, bool a1, int a2, int a3) { NativeState.Of(a0, "CTVMesh").Set("TextureMod", a1, a2, a3); }
		internal static void TVMesh_SetTextureModRotation(CTVMesh* a0, float a1, int a2, int a3) { NativeState.Of(a0, "CTVMesh").Set("TextureModRotation", a1, a2, a3); }
		internal static void TVMesh_SetTextureModTranslationScale(CTVMesh* a0, float a1, float a2, float a3, float a4, int a5, int a6) { NativeState.Of(a0, "CTVMesh").Set("TextureModTranslationScale", a1, a2, a3, a4, a5, a6); }
		internal static void TVMesh_SetUserData(CTVMesh* a0, int a1) { NativeState.Of(a0, "CTVMesh").Set("UserData", a1); }
		internal static int TVMesh_SetVertex(CTVMesh* a0, int a1, float a2, float a3, float a4, float a5, float a6, float a7, float a8, float a9, float a10, float a11, int a12) { NativeState.Of(a0, "CTVMesh").SetAt("Vertex", a1, a2, a3, a4, a5, a6, a7, a8, a9, a10, a11, a12); return NativeState.To<int>(NativeState.Of(a0, "CTVMesh").Get("Vertex")); }
		internal static void TVMesh_ShowBoundingBox(CTVMesh* a0, bool a1, int a2) { NativeState.Of(a0, "CTVMesh").Call("ShowBoundingBox", a1, a2); }
		internal static void TVMesh_Update(CTVMesh* a0) { NativeState.Of(a0, "CTVMesh").Call("Update"); }
		internal static bool TVMesh_WeldVertices(CTVMesh* a0, float a1, float a2) { return NativeState.To<bool>(NativeState.Of(a0, "CTVMesh").Get("WeldVertices", a1, a2)); }
	}
	internal static unsafe partial class RalvevexWrapper
	{
		internal static CTVActor* CTVScene_CreateActor(CTVScene* a0, sbyte* a1) { return (CTVActor*)NativeState.Of(a0, "CTVScene").Make("CreateActor", "CTVActor", NativeState.S(a1)); }
		internal static CTVAI* CTVScene_CreateAI(CTVScene* a0) { return (CTVAI*)NativeState.Of(a0, "CTVScene").Make("CreateAI", "CTVAI"); }
		internal static CTVRenderSurface* CTVScene_CreateAlphaRenderSurface(CTVScene* a0, int a1, int a2, int a3, sbyte* a4) { return (CTVRenderSurface*)NativeState.Of(a0, "CTVScene").Make("CreateAlphaRenderSurface", "CTVRenderSurface", a1, a2, a3, NativeState.S(a4)); }
		internal static CTVMesh* CTVScene_CreateBillboard(CTVScene* a0, int a1, float a2, float a3, float a4, float a5, float a6, sbyte* a7, int a8) { return (CTVMesh*)NativeState.Of(a0, "CTVScene").Make("CreateBillboard", "CTVMesh", a1, a2, a3, a4, a5, a6, NativeState.S(a7), a8); }
		internal static CTVRenderSurface* CTVScene_CreateCubeRenderSurface(CTVScene* a0, int a1, int a2, int a3, sbyte* a4) { return (CTVRenderSurface*)NativeState.Of(a0, "CTVScene").Make("CreateCubeRenderSurface", "CTVRenderSurface", a1, a2, a3, NativeState.S(a4)); }
		internal static CTVLandscape* CTVScene_CreateLandscape(CTVScene* a0, sbyte* a1) { return (CTVLandscape*)NativeState.Of(a0, "CTVScene").Make("CreateLandscape", "CTVLandscape", NativeState.S(a1)); }
		internal static CTVMiniMesh* CTVScene_CreateMiniMesh(CTVScene* a0, int a1, sbyte* a2) { return (CTVMiniMesh*)NativeState.Of(a0, "CTVScene").Make("CreateMiniMesh", "CTVMiniMesh", a1, NativeState.S(a2)); }
		internal static CTVRenderSurface* CTVScene_CreateMultiRenderSurface(CTVScene* a0, int a1, int a2, int a3, int a4, int a5, float a6, CONST_TV_RENDERSURFACEFORMAT a7, CONST_TV_RENDERSURFACEFORMAT a8, CONST_TV_RENDERSURFACEFORMAT a9, CONST_TV_RENDERSURFACEFORMAT a10, sbyte* a11) { return (CTVRenderSurface*)NativeState.Of(a0, "CTVScene").Make("CreateMultiRenderSurface", "CTVRenderSurface", a1, a2, a3, a4, a5, a6, a7, a8, a9, a10, NativeState.S(a11)); }
		internal static CTVNode* CTVScene_CreateNode(CTVScene* a0, sbyte* a1) { return (CTVNode*)NativeState.Of(a0, "CTVScene").Make("CreateNode", "CTVNode", NativeState.S(a1)); }
		internal static CTVParticleSystem* CTVScene_CreateParticleSystem(CTVScene* a0, sbyte* a1) { return (CTVParticleSystem*)NativeState.Of(a0, "CTVScene").Make("CreateParticleSystem", "CTVParticleSystem", NativeState.S(a1)); }
		internal static CTVPath* CTVScene_CreatePath(CTVScene* a0) { return (CTVPath*)NativeState.Of(a0, "CTVScene").Make("CreatePath", "CTVPath"); }
		internal static CTVShader* CTVScene_CreateShader(CTVScene* a0, sbyte* a1) { return (CTVShader*)NativeState.Of(a0, "CTVScene").Make("CreateShader", "CTVShader", NativeState.S(a1)); }
		internal static void CTVScene_FinalizeShadows(CTVScene* a0) { NativeState.Of(a0, "CTVScene").Call("FinalizeShadows"); }
		internal static int CTVScene_GetCulledTriangleNumber(CTVScene* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVScene").Get("CulledTriangleNumber")); }
		internal static int CTVScene_GetTrianglesPerSecondCount(CTVScene* a0) { return NativeState.To<int>(NativeState.Of(a0, "CTVScene").Get("TrianglesPerSecondCount")); }
		internal static bool CTVScene_LoadTVS(CTVScene* a0, int a1) { return NativeState.To<bool>(NativeState.Of(a0, "CTVScene").Add("LoadTVS", a1)); }
		internal static CTVMesh* CTVScene_MergeMeshes(CTVScene* a0, CTVMesh* a1, CTVMesh* a2, int a3, sbyte* a4) { return (CTVMesh*)(void*)NativeState.Of(a0, "CTVScene").FindObj(NativeState.S(a4), "CTVMesh"); }
		internal static void CTVScene_RenderAllActors(CTVScene* a0, int a1) { NativeState.Of(a0, "CTVScene").Call("RenderAllActors", a1); }
		internal static void CTVScene_RenderAllLandscapes(CTVScene* a0) { NativeState.Of(a0, "CTVScene").Call("RenderAllLandscapes"); }
		internal static void CTVScene_RenderAllMiniMeshes(CTVScene* a0) { NativeState.Of(a0, "CTVScene").Call("RenderAllMiniMeshes"); }
		internal static void CTVScene_RenderAllParticleSystems(CTVScene* a0, int a1) { NativeState.Of(a0, "CTVScene").Call("RenderAllParticleSystems", a1); }
		internal static bool CTVScene_SaveTVS(CTVScene* a0, int a1, int a2) { return NativeState.To<bool>(NativeState.Of(a0, "CTVScene").GetAt("SaveTVS", a1)); }
		internal static void CTVScene_SetAutoTransColor(CTVScene* a0, int a1, int a2) { NativeState.Of(a0, "CTVScene").Set("AutoTransColor", a1, a2); }
		internal static void CTVScene_SetBackgroundColor(CTVScene* a0, float a1, float a2, float a3, float a4) { NativeState.Of(a0, "CTVScene").Set("BackgroundColor", a1, a2, a3, a4); }
		internal static void CTVScene_SetColorWriteEnable(CTVScene* a0, int a1, int a2, int a3, int a4) { NativeState.Of(a0, "CTVScene").Set("ColorWrite", a1, a2, a3, a4); }
		internal static void CTVScene_SetCursor(CTVScene* a0, int a1, int a2, int a3, int a4, float a5, float a6, int a7) { NativeState.Of(a0, "CTVScene").Set("Cursor", a1, a2, a3, a4, a5, a6, a7); }
		internal static void CTVScene_SetDepthBuffer(CTVScene* a0, CONST_TV_DEPTHBUFFER a1) { NativeState.Of(a0, "CTVScene").Set("DepthBuffer", a1); }
		internal static void CTVScene_SetDithering(CTVScene* a0, int a1) { NativeState.Of(a0, "CTVScene").Set("Dithering", a1); }
		internal static void CTVScene_SetMaxAnisotropy(CTVScene* a0, int a1) { NativeState.Of(a0, "CTVScene").Set("MaxAnisotropy", a1); }
		internal static void CTVScene_SetMipmappingPrecision(CTVScene* a0, float a1) { NativeState.Of(a0, "CTVScene").Set("MipmappingPrecision", a1); }
		internal static void CTVScene_SetMousePickRangeLimit(CTVScene* a0, float a1) { NativeState.Of(a0, "CTVScene").Set("MousePickRangeLimit", a1); }
		internal static void CTVScene_SetRenderMode(CTVScene* a0, CONST_TV_RENDERMODE a1) { NativeState.Of(a0, "CTVScene").Set("RenderMode", a1); }
		internal static void CTVScene_SetShadeMode(CTVScene* a0, CONST_TV_SHADEMODE a1) { NativeState.Of(a0, "CTVScene").Set("ShadeMode", a1); }
		internal static void CTVScene_SetShadowParameters(CTVScene* a0, int a1, int a2) { NativeState.Of(a0, "CTVScene").Set("ShadowParameters", a1, a2); }
		internal static void CTVScene_SetTextureFilter(CTVScene* a0, CONST_TV_TEXTUREFILTER a1) { NativeState.Of(a0, "CTVScene").Set("TextureFilter", a1); }
		internal static void CTVScene_SetViewFrustum(CTVScene* a0, float a1, float a2) { NativeState.Of(a0, "CTVScene").Set("ViewFrustum", a1, a2); }
		internal static void DeallocateMemory(System.IntPtr a0, uint a1) { NativeState.Of(null, "RalvevexWrapper").Call("DeallocateMemory", a0, a1); }
	}
}
