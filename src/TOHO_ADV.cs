/// <summary>
/// Keeps four character names, REIMU to SAKUYA, set by its private constructor as scenario names.
/// </summary>
internal class TOHO_ADV
{
    private string[] SCN_NAME = new string[4];
    private TOHO_ADV()
    {
        this.SCN_NAME[0] = "REIMU";
        this.SCN_NAME[1] = "SANAE";
        this.SCN_NAME[2] = "AYA";
        this.SCN_NAME[3] = "SAKUYA";
    }

    private void LoadScn()
    {
    }
}
