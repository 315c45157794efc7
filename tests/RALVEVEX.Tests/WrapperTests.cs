using System;
using System.IO;
using System.Windows.Forms;
using RALVEVEX;
using Xunit;

// The engine keeps one state for the process, so all tests sit in one class and run in turn.
public class WrapperTests
{
	static readonly Form window = new Form { ClientSize = new System.Drawing.Size(400, 300) };
	static readonly TVEngine engine = new TVEngine();
	static readonly TVScene scene = new TVScene();

	static WrapperTests()
	{
		window.Show();
		Application.DoEvents();
		Assert.True(engine.Init3DWindowed(window.Handle));
	}

	static string Temp(string name) { string d = Path.Combine(Path.GetTempPath(), "ralvevex-tests"); Directory.CreateDirectory(d); return Path.Combine(d, name); }

	[Fact]
	public void EngineStartsInItsWindowAndRendersFrames()
	{
		Assert.False(new TVEngine().Init3DWindowed(IntPtr.Zero));
		Assert.Equal(400, engine.GetViewport().GetWidth());
		Assert.Equal(300, engine.GetViewport().GetHeight());
		Assert.Equal(0, engine.Clear());
		int first = engine.RenderToScreen();
		engine.Clear();
		Assert.Equal(first + 1, engine.RenderToScreen());
		Assert.True(engine.TimeElapsed() >= 0);
	}

	[Fact]
	public void DisposingAGotViewportLeavesTheEnginesViewport()
	{
		engine.GetViewport().Dispose();
		Assert.Equal(400, engine.GetViewport().GetWidth());
	}

	[Fact]
	public void DisposingAGotCameraLeavesTheEnginesCamera()
	{
		engine.GetCamera().SetName("eye");
		engine.GetCamera().Dispose();
		Assert.Equal("eye", engine.GetCamera().GetName());
	}

	[Fact]
	public void MeshFilesAndDuplicates()
	{
		TVMesh mesh = scene.CreateMeshBuilder("crate");
		mesh.CreateBox(1, 1, 1);
		mesh.SetTexture(3);
		string file = Temp("crate.tvm");
		Assert.True(mesh.SaveTVM(file));
		TVMesh copy = scene.CreateMeshBuilder("copy");
		Assert.True(copy.LoadTVM(file));
		Assert.Equal(12, copy.GetTriangleCount());
		Assert.False(copy.LoadTVM(Temp("absent.tvm")));
		TVMesh twin = mesh.Duplicate();
		Assert.Equal(24, twin.GetVertexCount());
		Assert.Equal(3, twin.GetTexture());
		Assert.Equal("crate", twin.GetMeshName());
	}

	[Fact]
	public void ActorPlaysTheAnimationRangeItWasGiven()
	{
		TVActor hero = scene.CreateActor("hero");
		int walk = hero.AddAnimationRange(0, 10, 40, "walk");
		hero.SetAnimationID(walk);
		Assert.Equal(walk, hero.GetAnimationID());
		Assert.Equal(30f, hero.GetAnimationLength(walk));
	}

	[Fact]
	public void LandscapeKeepsHeightsTexturesAndHoles()
	{
		TVLandscape land = scene.CreateLandscape("ground");
		land.CreateEmptyTerrain(CONST_TV_LANDSCAPE_PRECISION.PRECISION_128, 2, 1, 0, 10, 0);
		land.SetHeight(4, 4, 14);
		Assert.Equal(512, land.GetLandWidth());
		Assert.Equal(14f, land.GetHeight(4, 4));
		Assert.Equal(-1, land.GetTexture());
		land.SetTexture(7);
		land.SetTexture(8, 1);
		Assert.Equal(7, land.GetTexture(0));
		Assert.Equal(8, land.GetTexture(1));
		land.SetTextureEx(1, 5);
		Assert.Equal(5, land.GetTextureEx(1));
		land.SetTerrainHole(3, 4, (CONST_TV_LANDSCAPE_HOLETYPE)1);
		Assert.Equal((CONST_TV_LANDSCAPE_HOLETYPE)1, land.GetTerrainHole(3, 4));
		Assert.Equal((CONST_TV_LANDSCAPE_HOLETYPE)0, land.GetTerrainHole(4, 3));
	}

	[Fact]
	public void MiniMeshKeepsItsMaterialAndItemColours()
	{
		TVMiniMesh grass = scene.CreateMiniMesh(100, "grass");
		grass.SetMaterial(3);
		grass.SetColor(-16711936);   // every item
		grass.SetColor(255, 2);
		Assert.Equal(3, grass.GetMaterial());
		Assert.Equal(255, grass.GetColor(2));
		Assert.Equal(-16711936, grass.GetColor(5));
	}

	[Fact]
	public void FrameCountsTheTrianglesOfEnabledMeshes()
	{
		scene.DestroyAllMeshes();
		TVMesh a = scene.CreateMeshBuilder("a"), b = scene.CreateMeshBuilder("b");
		a.CreateBox(1, 1, 1);
		b.CreateBox(1, 1, 1);
		b.Enable(false);
		engine.Clear();
		scene.RenderAllMeshes();
		engine.RenderToScreen();
		Assert.Equal(12, scene.GetTriangleNumber());
	}

	[Fact]
	public void MousePickFillsTheCollisionResult()
	{
		scene.DestroyAllMeshes();
		TVMesh box = scene.CreateMeshBuilder("target");
		box.CreateBox(2, 2, 2);
		box.SetPosition(0, 0, 10);
		scene.SetCamera(0, 0, 0, 0, 0, 1);
		TVCollisionResult hit = scene.MousePick(200, 150);
		Assert.True(hit.IsCollision());
		Assert.Equal("target", hit.GetCollisionMesh().GetMeshName());
		Assert.Equal(9f, hit.GetCollisionDistance(), 3);
		Assert.Equal(4, hit.GetCollisionFaceId());   // the -z face
		Assert.Null(hit.GetCollisionLandscape());
		TVCollisionResult miss = scene.MousePick(0, 0);
		Assert.False(miss.IsCollision());
		Assert.Null(miss.GetCollisionMesh());
		box.SetRotation(0, 45, 0);
		Assert.Equal(10 - (float)Math.Sqrt(2), scene.MousePick(200, 150).GetCollisionDistance(), 3);
	}

	[Fact]
	public void CamerasPathsNodesAndViewports()
	{
		TVCameraFactory cameras = new TVCameraFactory();
		int before = cameras.GetCount();
		cameras.CreateCamera("chase").SetPosition(1, 2, 3);
		Assert.Equal(before + 1, cameras.GetCount());
		Assert.Equal("chase", cameras.GetCameraByName("chase").GetName());
		TVPath path = scene.CreatePath();
		path.SetPathType((CONST_TV_PATHTYPE)2);
		path.EnableLooping(true);
		string file = Temp("route.path");
		path.Save(file);
		TVPath copy = scene.CreatePath();
		Assert.True(copy.Load(file));
		Assert.Equal((CONST_TV_PATHTYPE)2, copy.GetPathType());
		Assert.False(copy.Load(Temp("missing.path")));
		TVNode node = scene.CreateNode("pivot");
		node.SetTag("door");
		Assert.Equal("door", node.GetTag());
		Assert.Equal("Main", engine.GetViewport().GetName());
	}

	[Fact]
	public void TexturesMaterialsLightsAndRenderSurfaces()
	{
		string image = Temp("grass.bmp");
		using (var bmp = new System.Drawing.Bitmap(4, 4)) { bmp.SetPixel(1, 2, System.Drawing.Color.Red); bmp.Save(image); }
		TVTextureFactory textures = new TVTextureFactory();
		int id = textures.LoadTexture(image, "grass");
		Assert.True(id > 0);
		Assert.Equal(System.Drawing.Color.Red.ToArgb(), textures.GetPixel(id, 1, 2));
		int blank = textures.CreateTexture(8, 8);
		textures.SetPixel(blank, 7, 7, 42);
		textures.SetPixelAlpha(blank, 7, 7, 255);
		Assert.Equal(unchecked((int)0xFF00002A), textures.GetPixel(blank, 7, 7));
		Assert.Equal(0, textures.GetPixel(blank, 0, 0));
		Assert.Equal(-1, textures.LoadTexture(Temp("none.bmp"), "none"));
		Assert.Equal(id, textures.GetTextureByName("grass"));
		Assert.True(textures.TextureExists("grass"));
		textures.DeleteTexture(id);
		Assert.False(textures.TextureExists("grass"));

		TVMaterialFactory materials = new TVMaterialFactory();
		int steel = materials.CreateMaterial("steel");
		materials.SetOpacity(steel, 0.25f);
		Assert.Equal(steel, materials.GetMaterialByName("steel"));
		Assert.Equal(0.25f, materials.GetOpacity(steel));
		Assert.Equal("steel", materials.GetMaterialName(steel));

		TVLightEngine lights = new TVLightEngine();
		lights.DeleteAllLights();
		lights.SetLightColor(3, 1, 1, 1);
		Assert.Equal(1, lights.GetCount());
		Assert.False(lights.IsLightActive(3));
		lights.EnableLight(3, true);
		Assert.Equal(1, lights.GetActiveCount());
		Assert.Equal(0, lights.DeleteLight(3));

		TVRenderSurface surface = scene.CreateRenderSurface(256, 128);
		Assert.Equal(256, surface.GetWidth());
		Assert.Equal(128, surface.GetHeight());
	}

	[Fact]
	public void AtmosphereEffectsAndParticles()
	{
		TVAtmosphere atmosphere = new TVAtmosphere();
		atmosphere.Fog_Enable(true);
		Assert.True(atmosphere.Fog_IsEnabled());
		atmosphere.Fog_Enable(false);
		Assert.False(atmosphere.Fog_IsEnabled());
		TVGraphicEffect effects = new TVGraphicEffect();
		effects.FadeIn(60000);
		Assert.False(effects.IsFadeFinished());
		effects.FadeOut(0);
		Assert.True(effects.IsFadeFinished());
		TVParticleSystem smoke = scene.CreateParticleSystem("smoke");
		smoke.CreateEmitter();
		smoke.CreateEmitter();
		smoke.CreateAttractor();
		Assert.Equal(2, smoke.GetEmitterCount());
		Assert.Equal("smoke", smoke.GetName());
	}

	[Fact]
	public void TwoDimensionalTextAndDrawing()
	{
		TVScreen2DText text = new TVScreen2DText();
		int font = text.NormalFont_Create("title", "Arial", 14, true, false, false);
		Assert.Equal(font, text.NormalFont_GetFontByName("title"));
		text.NormalFont_DrawText("hello", 10, 10, -1, font);
		TVScreen2DImmediate screen = new TVScreen2DImmediate();
		screen.Action_RecordStart();
		screen.Draw_Box(0, 0, 10, 10, -1);
		int record = screen.Action_RecordEnd();
		Assert.True(record > 0);
		Assert.Equal(-1, screen.Action_RecordEnd());
		screen.Draw_Recorded(record);
		screen.Settings_SetTextureFilter((CONST_TV_TEXTUREFILTER)2);
		Assert.Equal((CONST_TV_TEXTUREFILTER)2, screen.Settings_GetTextureFilter());
	}

	[Fact]
	public void PhysicsBodiesAreMadeAfterInitialize()
	{
		TVPhysics physics = new TVPhysics();
		Assert.Equal(-1, physics.CreateBody(1));
		physics.Initialize();
		int body = physics.CreateBody(5);
		Assert.Equal(1, physics.GetBodyCount());
		physics.DestroyBody(body);
		Assert.Equal(0, physics.GetBodyCount());
	}

	[Fact]
	public void InputListensToTheEngineWindow()
	{
		TVInputEngine input = new TVInputEngine();
		Assert.True(input.Initialize());
		Assert.False(input.IsKeyPressed((CONST_TV_KEY)Keys.A));
		Assert.Equal('a', input.GetASCIIFromKey((CONST_TV_KEY)Keys.A));
		Assert.Equal(0, input.GetASCIIFromKey((CONST_TV_KEY)Keys.F1));
	}

	[Fact]
	public void AINodesAndGrid()
	{
		TVAI ai = scene.CreateAI();
		Assert.Equal(-1, ai.AddNode(0, 0, 0));
		Assert.True(ai.InitNodeSystem());
		int n = ai.AddNode(1, 0, 1, 2.5f);
		ai.AddNode(2, 0, 2);
		Assert.Equal(2, ai.GetNodeCount());
		Assert.Equal(2.5f, ai.GetNodeWeight(n));
		Assert.True(ai.IsNodeEnabled(n));
		Assert.True(ai.InitGridSystem(4, 4));
		ai.SetGridWeight(9, 1, 2);
		Assert.Equal(9, ai.GetGridWeight(1, 2));
		Assert.Equal(-1, ai.GetGridWeight(4, 0));
	}

	[Fact]
	public void PackagesStoreFilesOnDisk()
	{
		string src = Temp("notes.txt"), pack = Temp("data.pak"), back = Temp("notes-back.txt");
		File.WriteAllText(src, "level one");
		File.Delete(pack);
		TVPackage package = new TVPackage();
		int id = package.CreatePackage(pack);
		Assert.True(package.AddFile(src, "notes.txt", id));
		Assert.False(package.AddFile(Temp("absent.txt"), "absent.txt", id));
		package.ClosePackage(id);
		Assert.True(File.Exists(pack));
		Assert.Equal(-1, package.OpenPackage(Temp("absent.pak")));
		TVPackage reader = new TVPackage();
		int again = reader.OpenPackage(pack);
		Assert.True(reader.FileExists("notes.txt"));
		Assert.Equal(1, reader.GetFileCount(again));
		Assert.Equal("level one", reader.GetFileBuffer("notes.txt"));
		Assert.True(reader.ExtractFile("notes.txt", back));
		Assert.Equal("level one", File.ReadAllText(back));
	}

	[Fact]
	public void VectorColourAndQuaternionHelpers()
	{
		Assert.Equal(32f, new TV_3DVECTOR(1, 2, 3) * new TV_3DVECTOR(4, 5, 6));
		Assert.Equal(5f, (new TV_3DVECTOR(1, 2, 3) + new TV_3DVECTOR(4, 5, 6)).x);
		TV_3DQUATERNION q = new TV_3DQUATERNION(1, 2, 3, 4) + 2f;   // + scales, as written
		Assert.Equal(8f, q.w);
		Assert.Equal(unchecked((int)0xFF7F0000), new TV_COLOR(0.5f, 0, 0, 1).GetIntColor());
		Assert.Equal(unchecked((int)0xFF7F0000), new TVGlobals().RGBA(0.5f, 0, 0, 1));
	}
}
