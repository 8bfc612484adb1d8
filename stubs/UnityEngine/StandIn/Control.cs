// A numbered control on the screen (engine stand-in's driving API).
namespace UnityEngine.StandIn
{
	public class Control
	{
		public int Number { get; set; }
		public string Kind { get; set; }
		public string Label { get; set; }
		public Component Target { get; set; }

		public override string ToString() { return Number + ") " + Kind + " " + Label; }
	}
}
