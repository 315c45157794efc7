using System;
using System.Drawing;
using System.Windows.Forms;
using RALVEVEX;

// Starts the engine in a window of its own, builds a scene with a mesh, a landscape, a camera and
// a light, moves and rotates the mesh, renders a few frames and prints what the wrapper reads back.
static class Program
{
	[STAThread]
	static int Main()
	{
		using (Form form = new Form { Text = "RALVEVEX example", ClientSize = new Size(640, 480) })
		{
			form.Show();
			Application.DoEvents();

			TVEngine engine = new TVEngine();
			bool started = engine.Init3DWindowed(form.Handle);
			TVViewport viewport = engine.GetViewport();
			Console.WriteLine("engine started: " + started + ", viewport " + viewport.GetWidth() + "x" + viewport.GetHeight());

			TVScene scene = new TVScene();
			TVMesh box = scene.CreateMeshBuilder("crate");
			box.CreateBox(2, 2, 2);
			box.SetPosition(0, 0, 10);
			Console.WriteLine("mesh " + box.GetMeshName() + ": " + box.GetVertexCount() + " vertices, " + box.GetTriangleCount() + " triangles");

			TVLandscape land = scene.CreateLandscape("ground");
			land.CreateEmptyTerrain(CONST_TV_LANDSCAPE_PRECISION.PRECISION_128, 1, 1, -128, -5, -128);
			land.SetHeight(0, 0, 3);
			Console.WriteLine("landscape " + land.GetLandWidth() + "x" + land.GetLandHeight() + ", height at (0,0) " + land.GetHeight(0, 0) + ", at (0.5,0) " + land.GetHeight(0.5f, 0));

			scene.SetCamera(0, 0, 0, 0, 0, 10);
			TVCamera camera = scene.GetCamera();
			camera.SetName("main camera");
			Console.WriteLine("camera: " + camera.GetName());

			TVLightEngine lights = new TVLightEngine();
			lights.SetLightDirection(0, -1, -1, 0);
			lights.SetLightColor(0, 1, 1, 0.9f);
			lights.EnableLight(0, true);
			Console.WriteLine("lights: " + lights.GetCount() + ", light 0 enabled " + lights.IsLightEnabled(0));

			// a click 1.2 units right of the box centre misses the box, until it is turned 45 degrees
			int clickX = 320 + (int)Math.Round(1.2 / 10 / Math.Tan(Math.PI / 6) * 240);
			Pick(scene, "before rotating", clickX);
			box.SetRotation(0, 45, 0);
			Pick(scene, "after rotating 45 degrees", clickX);

			for (int frame = 1; frame <= 3; frame++)
			{
				box.SetPosition(0, 0, 10 + 5 * frame);
				engine.Clear();
				scene.RenderAllMeshes();
				int n = engine.RenderToScreen();
				System.Threading.Thread.Sleep(20);
				Application.DoEvents();
				Console.WriteLine("frame " + n + ": " + scene.GetTriangleNumber() + " triangles drawn, " + engine.TimeElapsed() + " ms since the last frame");
			}
			Pick(scene, "after moving to z=25", 320);
			Console.WriteLine("fps: " + engine.GetFPS());
			return started ? 0 : 1;
		}
	}

	static void Pick(TVScene scene, string when, int x)
	{
		TVCollisionResult hit = scene.MousePick(x, 240);
		TVMesh mesh = hit.GetCollisionMesh();
		Console.WriteLine("pick at (" + x + ",240) " + when + ": " + (hit.IsCollision() ? "hit " + mesh.GetMeshName() + " at distance " + hit.GetCollisionDistance().ToString("0.00") : "nothing"));
	}
}
