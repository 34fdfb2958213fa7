using UnityEngine;
using System.Collections;

/// <summary>
/// Builds and immediately draws one block of tagged text with GUILayout, so it must be created
/// inside an OnGUI pass, within a layout area.
/// </summary>
public class TextDraw {

	public Font[] font;
	private byte[] FontSize = {0,1,2,3};
	private char[] ML_DELIMITER = {'<'};
	private char[] ML_ENDDELIMITER = {'>'};

	private float		a=1.0f;
	private float		r=1.0f;
	private float		g=1.0f;
	private float		b=1.0f;
	private eFONTSIZE	sz = eFONTSIZE.FS_LARGE;
	public	ArrayList	msgs = new ArrayList();

	public TextDraw( string str, Font[] f, eFONTSIZE size, float rr, float gg, float bb, float aa ) {
		a  = aa;
		r  = rr;
		g  = gg;
		b  = bb;
		font = f;
		sz   = size;
		
		Parse( str );

		// Segments are drawn in parse order. A line-break segment ends the current horizontal
		// group and opens a new one, with flexible space on both sides so each row is centred,
		// and its text then starts the new row.
		foreach( MessageText o in msgs ) {
			if ( ( o.attr & (byte)eTEXTATTRIBUTE.TA_LINEFEED ) == (int)eTEXTATTRIBUTE.TA_LINEFEED ) {

				// 改行
				GUILayout.FlexibleSpace();		
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
			}

			{
				// フォントの色、透過度の設定
				byte	fs	;
				GUI.color = new Color( o.color.r , o.color.g , o.color.b , o.color.a );
				fs = (byte)((o.attr & (byte)eTEXTATTRIBUTE.TAMASK_SIZE)>>3);
				GUI.skin.font = font[(int)fs];
				GUILayout.Label( o.letter );
			}
		}
	}

	/// <summary>
	/// Splitting on '&lt;' and then '&gt;' gives each segment at most one tag. For example, "FONT
	/// SIZE=1&gt;Hello" yields tag text "FONT SIZE=1" and letter "Hello". A segment with no '&gt;'
	/// is kept as plain text.
	/// </summary>
	private void Parse( string str ) {

		this.msgs.Clear();
		// Null or empty input leaves msgs empty, so nothing is drawn.
		if ( str==null || str==string.Empty ) {
			return;
		}
		
		string[] seg = str.Split( ML_DELIMITER );
		foreach( string s in seg ) {
			MessageText m = new MessageText();

			m.attr = 0;
			// Bits from position 3 upward hold the font size. Every segment starts from the
			// default size and colour, so tags never carry over to the next segment.
			m.attr |= (byte)((int)sz<<3);
			Color col = new Color( r, g, b, a );
			m.color = col;
			int size = 1;
			
			{
				// マークアップ
				string[] tags = s.Split( ML_ENDDELIMITER );

				if (tags.Length==1)	// マークアップ終了部がない
					m.letter = tags[0];
				else {				// マークアップ有り
					char[] strdelim = { ' ' };
					eMLCommand	cmdtype = eMLCommand.MLCMD_NONE;
					string[] args = tags[0].Split( strdelim );

					// Tag words are separated by spaces, and the last command word found decides
					// the command type. An attribute word is matched by its name before '='.
					foreach (string arg in args) {
						
						switch (arg.Split('=')[0].ToUpper()) {
							case "BR" : // <BR/>
								cmdtype = eMLCommand.MLCMD_LF;
								break;
							case "FONT" :
								cmdtype = eMLCommand.MLCMD_FONT;
								break;
							case "COLOR" : // <FONT COLOR="#44ff11"
								int num = arg.IndexOf('#') + 1;
								if( num == 0 ) break;	// no value
								float r = System.Convert.ToInt32( arg.Substring(num,2), 16 )/255.0f;
								float g = System.Convert.ToInt32( arg.Substring(num+2,2), 16 )/255.0f;
								float b = System.Convert.ToInt32( arg.Substring(num+4,2), 16 )/255.0f;
								col = new Color( r, g, b, 1.0f );
								break;
							case "SIZE" : // <FONT SIZE="1">
								if( arg.IndexOf('=') < 0 ) break;	// no value
								size = int.Parse(arg.Substring(arg.IndexOf('=') + 1).Trim('"'));
								break;
							case "B" :
								cmdtype = eMLCommand.MLCMD_BOLD;
								break;
							case "I" :
								cmdtype = eMLCommand.MLCMD_ITALIC;
								break;
							default :
								break;
						}
					}
					byte temp;
					switch(cmdtype) {
					case eMLCommand.MLCMD_LF:	// 改行
						temp = unchecked((byte)~(byte)(eTEXTATTRIBUTE.TAMASK_FEED | eTEXTATTRIBUTE.TAMASK_STYLE));
						m.attr &= temp;
						m.attr |= (byte)eTEXTATTRIBUTE.TA_LINEFEED;// 改行要求
						break;
					case eMLCommand.MLCMD_FONT:
						m.color = col;
						// Clear the size field before or-ing in the new size so old bits cannot
						// mix in. For example, size 2 stores 2<<3 = 16.
						temp = unchecked((byte)~(byte)eTEXTATTRIBUTE.TAMASK_SIZE);
						m.attr &= temp;		// フォントサイズをクリア
						m.attr |= (byte)(size<<3);
						break;
					case eMLCommand.MLCMD_BOLD:
						temp = unchecked((byte)~(byte)eTEXTATTRIBUTE.TAMASK_STYLE);
						m.attr &= temp;		// フォントの属性をクリア
						m.attr |= (byte)eTEXTATTRIBUTE.TA_BOLD;
						break;
					case eMLCommand.MLCMD_ITALIC:
						temp = unchecked((byte)~(byte)eTEXTATTRIBUTE.TAMASK_STYLE);
						m.attr &= temp;		// フォントの属性をクリア
						m.attr |= (byte)eTEXTATTRIBUTE.TA_ITALIC;
						break;
					default:
						break;
					}
					m.letter = tags[1];

				}
			}
			msgs.Add( m );
		}
	}
}
