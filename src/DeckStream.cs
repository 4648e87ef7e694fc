/*
 * Writes decks as one comma-separated line of suit-code and rank pairs, and reads such files back
 * into card lists. OutPutDeckData encodes suits with SuitConverter and writes to a relative
 * directory chosen by suit kind, using a name built from a kind letter, a zero-padded move count
 * and the current time. GetDeckData picks a random .txt file in a suit and level directory, and
 * GetDeckDataWithStageNum reads stage_<n>.txt. Both go through ReadDeckDataToArray under
 * StreamingAssets/DeckData, then GetDeckWithArray. The file_path field keeps the path of the last
 * file read.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class DeckStream
{
    /// <summary>
    /// 型を変換するためのクラス
    /// </summary>
    static class SuitConverter
    {
        public static int ToInt(Suit suit)
        {
            // Spades 0, Hearts 1, Clubs 2, Diamonds 3. Values outside these fall back to Spades or
            // 0 in both directions, so only codes 0 to 3 round-trip.
            switch (suit)
            {
                case Suit.Spades:
                    return 0;
                case Suit.Hearts:
                    return 1;
                case Suit.Clubs:
                    return 2;
                case Suit.Diamonds:
                    return 3;
                default:
                    return 0;
            }
        }

        public static Suit GetSuit(int num)
        {
            switch (num)
            {
                case 0:
                    return Suit.Spades;
                case 1:
                    return Suit.Hearts;
                case 2:
                    return Suit.Clubs;
                case 3:
                    return Suit.Diamonds;
                default:
                    return Suit.Spades;
            }
        }
    }

    string file_path;

    /// <summary>
    /// デッキの情報をテキストファイルに書き込む
    /// </summary>
    /// <param name="suit_num">スートの数</param>
    public void OutPutDeckData(CardDealer.SuitKind suit_num, int move_num, List<InvisibleCard> deck)
    {
        string writingDir = GetWritePath(suit_num);
        string filename = GetFileName(suit_num, move_num);
        string writingText = string.Empty;

        // Example: Hearts 5 followed by Spades 12 gives "1,5,0,12", with no trailing comma.
        for (int i = 0; i < deck.Count; i++)
        {
            writingText += (SuitConverter.ToInt(deck[i].suit) + "," + deck[i].rank);
            if (i != deck.Count - 1)
            {
                writingText += ",";
            }
        }

        // The false argument overwrites an existing file instead of appending. WriteLine adds a
        // line break after the data.
        StreamWriter sw = new StreamWriter(writingDir + filename, false);

        sw.WriteLine(writingText);
        sw.Flush();
        sw.Close();
    }

    /// <summary>
    /// ファイル名を取得する
    /// Aはスート4つ
    /// Bはスート2つ
    /// Cはスート1つ
    /// </summary>
    /// <param name="suit_num">スーツの数</param>
    public static string GetFileName(CardDealer.SuitKind suit_num, int move_num)
    {
        string filename = string.Empty;
        // A suit kind outside the three cases adds no prefix.
        switch (suit_num)
        {
            case CardDealer.SuitKind.AllSuits:
                filename += "A_";
                break;
            case CardDealer.SuitKind.SpadesAndHearts:
                filename += "B_";
                break;
            case CardDealer.SuitKind.SpadesOnly:
                filename += "C_";
                break;
        }

        // The name pattern is kind letter, underscore, move count padded to four digits,
        // underscore, month and day, underscore, then hour, minute and second, each padded to two
        // digits, ending in .txt. A move count above 9999 simply takes more digits.
        filename += move_num.ToString("D4") + "_";
        System.DateTime nowDateTime = System.DateTime.Now;
        filename += nowDateTime.Month.ToString("D2") + nowDateTime.Day.ToString("D2") + "_" + nowDateTime.Hour.ToString("D2")
            + nowDateTime.Minute.ToString("D2") + nowDateTime.Second.ToString("D2") + ".txt";

        return filename;
    }

    string GetWritePath(CardDealer.SuitKind suit_num)
    {
        // Relative to the process's working directory. GetSuitDirectoryName ends in "/", so the
        // filename is appended with plain concatenation.
        return "../SpiderSolitaire/Assets/StreamingAssets/DeckData/" + GetSuitDirectoryName(suit_num);
    }

    /// <summary>
    /// 使わないやつ
    /// </summary>
    public List<InvisibleCard> GetDeckData(CardDealer.SuitKind suit,int level)
    {
        string readingDir = GetDeckPath();
        string suitDirectoryName = GetSuitDirectoryName(suit);
        string levelDirectoryName = GetLevelDirectoryName(level);

        // The directory is listed through Application.dataPath, but only the path relative to
        // DeckData is passed on, and ReadDeckDataToArray prefixes it with streamingAssetsPath.
        string filename = GetFileName(readingDir + suitDirectoryName + levelDirectoryName);

        Debug.Log("return file_name = " + filename);

        string[] data = ReadDeckDataToArray(suitDirectoryName + levelDirectoryName + filename);

        List<InvisibleCard> deck = GetDeckWithArray(data);

        return deck;
    }

    /// <summary>
    /// 使わないやつ
    /// </summary>
    public List<InvisibleCard> GetDeckDataWithStageNum(int stage_num)
    {
        string[] data = ReadDeckDataToArray("stage_" + stage_num + ".txt");

        List<InvisibleCard> deck = GetDeckWithArray(data);

        return deck;
    }

    string GetDeckPath()
    {
        return Application.dataPath + "/StreamingAssets/DeckData/";
    }

    public static string GetSuitDirectoryName(CardDealer.SuitKind suit)
    {
        switch (suit)
        {
            case CardDealer.SuitKind.AllSuits:
                return "AllSuits/";
            case CardDealer.SuitKind.SpadesAndHearts:
                return "SpadesAndHearts/";
            case CardDealer.SuitKind.SpadesOnly:
                return "SpadesOnly/";
            default:
                return string.Empty;
        }
    }

    string GetLevelDirectoryName(int level)
    {
        // level is zero-based: level 0 maps to "level_1/".
        return "level_" + (level + 1) + "/";
    }

    string GetFileName(string dir_path)
    {
        List<string> fileArr = new List<string>();

        string[] filePaths = Directory.GetFiles(dir_path, "*.txt");
        foreach (string path in filePaths)
        {
            // Keeps only the text after the last '/' as the file name. The integer Random.Range
            // excludes its upper bound, so any listed file can be picked.
            string[] parts = path.Split('/');
            fileArr.Add(parts[parts.Length - 1]);
        }

        string filename = fileArr[Random.Range(0, fileArr.Count)];
        
        return filename;
    }

    string[] ReadDeckDataToArray(string filename)
    {
        file_path = Path.Combine(Application.streamingAssetsPath, "DeckData/" + filename);
        string txt = File.ReadAllText(file_path);
        // The line break written by WriteLine stays on the last token. int.Parse accepts trailing
        // whitespace by default, so that token still parses.
        string[] data = txt.Split(',');

        return data;
    }

    List<InvisibleCard> GetDeckWithArray(string[] deckArray)
    {
        List<InvisibleCard> deck = new List<InvisibleCard>();

        // Reads the tokens two at a time as suit code then rank, and marks every card face up.
        for (int i = 0; i < deckArray.Length; i += 2)
        {
            InvisibleCard card = new InvisibleCard();
            card.suit = SuitConverter.GetSuit(int.Parse(deckArray[i]));
            card.rank = int.Parse(deckArray[i + 1]);
            card.isFaceUp = true;
            deck.Add(card);
        }

        return deck;
    }
}
