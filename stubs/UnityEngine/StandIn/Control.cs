// Stand-in driving API (engine stand-in): a numbered control on the screen.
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
