/*
 * Holds a name, id and rarity of any three types behind get and set properties, with comparers
 * that sort the string, int, int form by name or by id.
 */
using System.Collections;
using System.Collections.Generic;
//リストソートしたいときに使いそうなクラス
public class debugAddInfo<N,I,R>
{
	//名前とか持たせたいときはここ
    N name;
    I id;
    R rarity;//一応レアリティになってるけど別に文字数とかでいいよ！

    //コンストラクタ
    public debugAddInfo( N n, I i, R r)
	{
        this.name = n;
        this.id = i;
        this.rarity = r;
    }
	public N Name
	{
		set{
			name = value;
		}
		get
		{
			return name;
		}
	}
	public I ID
	{
		set{
			id = value;
		}
		get
		{
			return id;
		}
	}
	public R Rarity
	{
		set{
			rarity = value;
		}
		get
		{
			return rarity;
		}
	}
}

//Nameでソート用のクラス
public class CompareByName: IComparer<debugAddInfo<string,int,int>>
{
	//xをyで表した比較
	public int Compare(debugAddInfo<string,int,int> x,  debugAddInfo<string,int,int> y)
	{
		// Uses string CompareTo, so the order follows the current culture, and a null Name in x
		// throws.
		return x.Name.CompareTo(y.Name);
	}
}
//IDでソート用のクラス
public class CompareByID: IComparer<debugAddInfo<string,int,int>>
{
	//xをyで表した
	public int Compare(debugAddInfo<string,int,int> x,  debugAddInfo<string,int,int> y)
	{
		// Gives 0 for equal ids, 1 when x's is larger and -1 otherwise, so a sort with it runs in
		// ascending id order.
		if(x.ID == y.ID)
		{
			return 0;
		}
		else if(x.ID > y.ID)
		{
			return 1;
		}
		else return -1;
	}
}
