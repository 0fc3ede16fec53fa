/*
 * Holds the game's fixed tuning numbers, price tables, deck identifiers and Japanese and English
 * help texts as static members, plus a few helpers that build resource paths or rich-text strings.
 * Every member is static, so the class keeps no per-object state and acts as one shared lookup
 * table that any code can read directly. Help chooses between the two help arrays on each read
 * from CityDataManager.Language. GetRankSprite turns a rank number into a sprite path and loads it
 * through Unity's Resources. AssetBundleMainUrl rebuilds its address from the environment on each
 * access.
 */
using UnityEngine;
using System;

/// <summary>
/// Declares no instance fields or instance methods, so creating an instance gives access to nothing
/// extra; callers reach everything through the type name.
/// </summary>
public class Define
{
	/// <summary>
	/// Both values are const, so the compiler copies them into every assembly that reads them;
	/// after changing one, every assembly that uses it must be rebuilt, or it keeps the old number.
	/// </summary>
	public const int AssetBundleVersion = 1;
	public const int CleanCache = 5;

	/// <summary>
	/// Five rows: the first three pass three arguments and the last two pass only two, so the
	/// UnitRarity constructor must let the third argument be left out. In every row the second
	/// argument is 1000 times the first, for example 20 gives 20000 and 150 gives 150000. readonly
	/// only fixes the array reference, so any code can still overwrite an element such as
	/// UNIT_RARITY[0], and every reader would then see the change.
	/// </summary>
	public static readonly UnitRarity[] UNIT_RARITY = {
		new UnitRarity(20, 20000, 10),
		new UnitRarity(50, 50000, 25),
		new UnitRarity(80, 80000, 40),
		new UnitRarity(100, 100000),
		new UnitRarity(150, 150000),
	};


	/// <summary>
	/// PVP_LIFE_MAX and PVP_LIFE_BUY_MAX are both 5, which matches the five prices in
	/// JEWEL_PER_ADD_PVP_LIFE. If one of these changes, the price table needs a matching length so
	/// that each purchase step still has a price.
	/// </summary>
	public const int PVP_LIFE_MAX = 5;
	public const int PVP_LIFE_BUY_MAX = 5;
	public const int PVP_SEARCH_MAX = 3;
	/// <summary>
	/// GetRankSprite counts down from this value, so changing it shifts which sprite every rank
	/// number maps to, not just the top rank.
	/// </summary>
	public const int PVP_RANK_MAX = 10;
	/// <summary>
	/// 3600 equals UNITSTRESS_LIFE_RECOVERY_TIME, is a third of HOR_LIFE_RECOVERY_TIME and is
	/// twenty times LIFE_RECOVERY_TIME. No unit is stated for any of them, so keep all recovery
	/// times in the same unit when editing one.
	/// </summary>
	public const int PVP_LIFE_RECOVERY_TIME = 3600;
	public const int PVP_SKILL_START        = 20;

	/// <summary>
	/// A static property rather than a field, so the body runs again on every read and picks up a
	/// change to the environment variable without a restart.
	/// </summary>
	public static string AssetBundleMainUrl 
	{
		// If MONSTERLIFE_ASSETS is set, its value is returned exactly as stored, so it must supply
		// its own trailing slash. If it is not set, ?? falls back to the built-in base address.
		// The int 1 is turned into the text "1" by string concatenation, so the result ends in
		// "/1/". The literal 1 is not read from AssetBundleVersion, so changing that constant does
		// not change this address.
		get {return System.Environment.GetEnvironmentVariable("MONSTERLIFE_ASSETS") ?? "https://assets.example/MonsterLife/5.4.0f3/" + 1 + "/";}
	}

	/// <summary>
	/// A float, unlike the int recovery times beside it, so an expression that mixes it with them
	/// is evaluated in float, and the result needs an explicit cast to be stored back in an int.
	/// </summary>
	public static readonly float TIME_PER_JEWEL = 45f;
	/// <summary>
	/// static readonly rather than const, so the value is read at run time and callers do not need
	/// a rebuild when it changes, unlike PVP_LIFE_RECOVERY_TIME and HOR_LIFE_RECOVERY_TIME.
	/// </summary>
	public static readonly int LIFE_RECOVERY_TIME = 180;
	public static readonly int UNITSTRESS_LIFE_RECOVERY_TIME = 3600;
	public const int HOR_LIFE_RECOVERY_TIME = 10800;

	/// <summary>
	/// Each Message takes a title, a body and an integer id. Bodies use \n for line breaks and
	/// Unity rich-text color tags, which show as colored text only in text components with rich
	/// text enabled. Ids 1 to 59 run in order, then 1000 to 1006. Entries 59 and 1006 carry
	/// identical title and body, so both ids show the same page. readonly does not stop code from
	/// replacing elements.
	/// </summary>
	public static readonly Message[] Help_jp = new Message[] {
		new Message("ショップ", 	"モンスターコインやダイヤモンドでアイテムや各種かけらを販売しています。\nSHOPによって一定時間に品物が更新されます。",								1),
		new Message("施設・フルーツ", 	"モンスターの育成に必要なモンスターフルーツを生成する施設です。\n施設レベルに応じて実施可能なメニューが増えます。",										2),
		new Message("施設・癒しの泉",	"建設する事でモンスターのストレスが自動で回復されます。\n泉の数、レベルに応じて回復量が増えます。",													3),
		new Message("施設・コイン鉱山", 	"モンスターコインを採掘する施設です。\n<color=#008000ff>採掘メニューによっては複数体のモンスターが必要な場合があります。</color>",									4),
		new Message("施設・訓練所", 	"モンスターを強くするために不可欠な訓練を実施する施設です。\n訓練を実行すると訓練完了時間までそのモンスターは施設に拘束されます。\n必要な訓練メニューを全て完了する事で、モンスターはクラスアップする事が可能です。\nまた訓練メニューの中にはどの訓練メニューでも実施する事が可能なフリー枠があります。",5),
		new Message("施設・アカデミー", 	"モンスターにアビリティを習得させる施設です。アビリティによって必要なかけらの数が変化します。\nまた一度習得したアビリティを外す事も可能ですが、<color=#008000ff>外す際もアカデミー施設を使用します。</color>",				6),
		new Message("施設・洞窟", 	"モンスターを派遣してフルーツやコインやかけらなどを探索できる施設です。\n<color=#008000ff>\n探索メニューによって一定以上のモンスターレベルが必要な事があります。</color>",			7),
		new Message("施設・鍛冶工房", 	"クエストなどで獲得した装備品のかけらを装備品に生成する事ができる施設です。\n施設レベルを上げると生成可能な装備品目が増えていきます。\n装備品の脱着はモンスター詳細画面の装備品タグ、もしくは持ち物から変更可能です。",	8),
		new Message("施設・材木場", 	"各施設のレベルアップに必要な建設資源を生成する施設です。\nレベルに応じて獲得可能な資源が変化します。",													9),
		new Message("施設・釣り場", 	"モンスターがLv.25以上になると釣りが出来ます。時間経過で様々なアイテムを手に入れる事が出来ます。",						10),

		new Message("ホーム・ショップ", 		"画面右上のハウスボタンを押すとショップ画面が開きます。アイテムやコイン、フルーツ、ダイヤモンドを買う事が出来ます。\nエナジーショップでは持ち物から、かけらを売却する事で得られる通貨(エナジー)を使用して商品を購入する事が出来ます。",	11),
		new Message("ホーム・お知らせ", 		"運営からのお知らせを読む事が出来ます。",								12),
		new Message("ホーム・プレゼント", 	"報酬等が送られる場所です。",										13),
		new Message("ホーム・アチーブ", 	"デイリー・ウィークリー・トータルの実績が表示されます。各項目をクリアしていくとコインやフルーツ等の報酬が貰えます。",					14),
		new Message("ホーム・持ち物", 		"かけらや装備品等、全ての所持アイテムを確認する事が出来ます。アイコンをタップすると各アイテムの詳細が表示されます。",					15),
		new Message("ホーム・モンスター", 	"所持モンスターの一覧・詳細を確認する事が出来ます。",								16),
		new Message("ホーム・建物", 		"ホームに置く施設を購入出来ます。",									17),
		new Message("ホーム・召喚", 		"召喚チケットやダイヤモンドを消費してモンスター召喚を行える施設です。\n\n<color=#008000ff>・チケット召喚</color>\n召喚チケットでアイテムや武器、アビリティ・モンスターのかけらを召喚する事が出来ます。\n\n<color=#008000ff>・ゴールド召喚</color>\nダイヤモンドでモンスターやモンスターのかけらを召喚する事が出来ます。\n\n<color=#008000ff>・ピックアップ召喚</color>\nダイヤモンドで期間限定で表示モンスターやモンスターのかけらの召喚する確率が上昇しています。\n",	18),
		new Message("ホーム・闘技場", 		"他のユーザーと対戦する事が出来ます。",								19),
		new Message("ホーム・エクストラ", 	"サバイバル・コイン・フルーツの各ダンジョンへ行く事が出来ます。",									20),
		new Message("ホーム・クエスト", 	"バトルクエストのステージ選択画面を表示します。",										21),
		new Message("ホーム・ユーザー情報", "画面左上のモンスターのアイコンをタップすると、ユーザー情報が表示されます。",							22),
		new Message("施設・建設", 		"プレイヤーのレベルに応じて建設可能な施設と建設上限が増えていきます。",									23),
		new Message("アイテム(持ち物)", 		"持ち物にはアイテム・アビリティ・装備品・かけらがあります。\n\n<color=#008000ff>【アイテム】</color>　チケットや回復薬、木材等があります。\n<color=#008000ff>【アビリティ】</color>　モンスターがクエスト中に発動する特殊効果です。\n<color=#008000ff>【装備品】</color>　モンスターに装備させる防具や武器です。\n<color=#008000ff>【かけら】</color>　一定数を集めるとモンスター・アビリティ・装備品に交換する事が出来ます。",					24),
		new Message("デコレーション", 		"コインやダイヤモンドで購入可能な施設や花壇やタイルなどです。\n設置後に移動や除去する事も可能です。",													25),
		new Message("障害物", 		"費用を支払って障害物を除去する事が出来ます。除去時間が完了すればその場所に施設を設置出来ます。",									26),
		new Message("ユーザーアイコン変更", 	"パーソナル画面のモンスターのアイコンをタップすると変更出来ます。",										27),
		new Message("フルーツチャレンジ", 	"モンスターフルーツが大量に獲得可能な曜日ダンジョンです。\n制限時間内に<color=#008000ff>多くの敵を撃破する事で獲得フルーツ数が増加します。</color>",						28),
		new Message("コインチャレンジ", 		"モンスターコインが大量に獲得可能な曜日ダンジョンです。\n制限時間内で<color=#008000ff>敵に与えたダメージ量で獲得コイン数が増加します。</color>",						29),
		new Message("サバイバル", 		"1日1回参加可能で最大10連戦を実施する事が可能です。\n<color=#008000ff>レベル20以上のモンスターのみ参加可能です。</color>\n戦闘に参加した際に受けたダメージや上昇したスキルゲージを全て引き継ぐ形でおこないます。進行度合いに応じてサバイバルPTが獲得する事が出来ます。\nサバイバルPTはサバイバルSHOPで限定モンスターのかけらや各種かけらと交換可能です。",							30),

		new Message("モンスター・レアリティ", 				"各モンスターのかけらとコインを使用して進化を行います。\nモンスターのレアリティが上がるとステータスも上昇します。<color=#008000ff>(かけらが不足している場合は進化ボタンは押せません)</color>",						31),
		new Message("モンスター・クラス", 				"クラス毎の訓練を全て完了させる事でクラスアップが可能になります。各モンスターのクラスはアイコンや詳細画面で+○○と表記されます。",																32),
		new Message("モンスター・ステータス", 				"<color=#008000ff>【上昇値】</color>　レベルアップの際に各ステータスを上昇させる値です。モンスターのレアリティを上げると数値が上昇します。\n\n<color=#008000ff>【力】</color>　数値が高いほどHPや物理系ステータスに大きく作用します。\n\n<color=#008000ff>【賢さ】</color>　数値が高いほど魔法系のステータスに大きく作用します。\n\n<color=#008000ff>【素早さ】</color>　数値が高いほどクリティカルや物理系ステータスに大きく作用します。\n\n<color=#008000ff>【ヒットポイント】</color>　モンスターの生命力です。攻撃を受けると減っていきます。\n\n<color=#008000ff>【物理攻撃力・魔法攻撃力】</color>　数値が高いほど敵に与えるダメージが大きくなります。\n\n<color=#008000ff>【物理防御力・魔法防御力】</color>　数値が高いほど各タイプの敵から受けるダメージが軽減されます。\n\n<color=#008000ff>【クリティカル】</color>　数値が高いほど通常の攻撃より与えるダメージが大きくなる確率が上がります。\n\n<color=#008000ff>【命中】</color>　数値が高いほど敵にダメージを与える確率が上がります。\n\n<color=#008000ff>【回避】</color>　数値が高いほど敵からのダメージを避ける確率が上がります。\n\n<color=#008000ff>【免疫】</color>　数値が高いほど状態異常の効果を受けにくくなります。\n\n<color=#008000ff>【防御貫通】</color>　数値が高いほど敵の防御力を上回るダメージを与えられます。\n\n<color=#008000ff>【バックアタック】</color>　数値が高いほどバックアタックで与えるダメージ量が大きくなります。\n\n<color=#008000ff>【ライフ吸収】</color>数値が高いほど多くライフを吸収出来ます。\n\n",		33),
		new Message("モンスター・装備品", 				"鍛冶工房で生成した装備品をモンスター1体に対して1個装備する事が出来ます。",	34),
		new Message("モンスター・訓練", 				"訓練項目を選択して各ステータスを強化していく事が出来ます。\n訓練を行っていく事によって、モンスターがクラスアップします。",						35),
		new Message("モンスター・スキル", 				"モンスタークラスを上げていくと習得出来ます。コインを使用してレベルアップさせる事で攻撃力や追加効果を得られます。",						36),
		new Message("モンスター・アビリティ", 				"モンスタークラスを上げていく事で副属性の付与や、ダメージ軽減等の効果が付与されます。",							37),
		new Message("モンスター・強化", 				"フルーツを消費してモンスターのレベルを上げる事が出来ます。",									38),
		new Message("モンスター・ストレス", 				"施設等でメニューを実施したモンスターはメニューに応じてストレスがたまります。\n<color=#008000ff>一定値以上になるとメニューを選択する事ができなくなります。</color>",			39),
		new Message("モンスター・属性", 				"四元素の相性は火→風→土→水→火\n三元素は金属→雷→森→金属となります。\n光と闇はお互いに有効です。",										40),
		new Message("モンスター・タイプ", 				"モンスターのタイプには物理・魔法それぞれにタンク・アタッカー・サポート・ヒーラーがあります。\n\n<color=#008000ff>【タンク】</color>自軍を守る壁役となります。\n<color=#008000ff>【アタッカー】</color>積極的に攻撃を行うタイプです。\n<color=#008000ff>【サポーター】</color>他のモンスターの支援を主とするタイプです。\n<color=#008000ff>【ヒーラー】</color>回復や支援の役割をもつタイプです。",				41),
		new Message("モンスター・ポジション", 				"モンスターのポジションには前衛・中衛・後衛があります。\n敵との距離が遠くなるにつれて攻撃を受けにくくなります。",								42),
		new Message("モンスター・主属性と副属性", 			"主属性とはモンスター固有の属性で変化しません。\n副属性とは習得するアビリティによって変化します。\n<color=#008000ff>習得した副属性によって更に弱点属性が生まれてしまうので、モンスターの属性・副属性を上手く組み合わせましょう。</color>\nまた<color=#008000ff>同じアビリティの重複習得も可能</color>です。",								43),
		new Message("クエスト概要", 					"戦闘は自動で行われます。スキルゲージが溜まったら、光っているアイコンをタップしてタップスキルを発動出来ます。\nAutoモードはモンスターの誘導・タップスキルを自動で行います。",													44),
		new Message("クエスト・☆評価", 				"リザルトでの星の評価は、<color=#008000ff>自軍モンスターが一体離脱する毎に星が一つ減っていきます。</color>",									45),
		new Message("クエスト・制限時間", 				"クエスト中、上部に表示されるタイマーが残り時間となります。\n時間切れになるとクエストが終了し、<color=#008000ff>経験値やアイテムが得られなくなります。</color>", 							46),
		new Message("クエスト・状態異常とは", 				"状態異常には一定時間ダメージを受ける、ステータスが上昇する等の効果をもったものがあります。",												47),
		new Message("クエスト・ステージ種類", 				"クエストのステージにはノーマルモードとハードモードがあります。",											48),
		new Message("クエスト・ステージ数", 				"クエストのステージは1章につきノーマルモードが15ステージ、ハードモードが5ステージずつあります。",									49),
		new Message("クエスト・ボス", 					"クエスト中、ステージ内に出現するボスを倒すとクエストクリアになります。\n出現したボスには頭上にドクロのマーカーが表示されています。",								50),
		new Message("クエスト・ターゲットマーカー", 			"クエスト中、モンスターを移動させたい所をタップすると照準（ターゲットマーカー)が表示され、モンスターがそこまで自動で移動します。",					51),
		new Message("クエスト・選択キャラ", 				"クエスト中、モンスターアイコン横のチェンジボタンをタップすると、操作モンスターが切り替わります。",									52),
		new Message("クエスト・スキル", 				"クエスト中、スキルゲージが溜まるとモンスターアイコンが光ります。アイコンをタップするとスキルを発動します。",									53),
		new Message("クエスト・スキルキャンセル", 			"敵がスキルを使用してきた際、攻撃が繰り出される前に自軍モンスターのスキルを発動させると敵のスキルがキャンセルされます。\n<color=#008000ff>同様に、自軍モンスターがスキルを使用した際に敵がスキルを発動すると、自軍モンスターのスキルがキャンセルされてしまいます。</color>",	54),
		new Message("クエスト・オートボタン", 				"クエスト中、オートボタンをONにするとモンスターが自動で敵の居る方向に移動・攻撃を行ってくれます。",												55),
		new Message("クエスト・ダメージ表記", 				"クエスト中に表示される赤い文字はダメージ、水色の文字は回復数です。",													56),
		new Message("クエスト・敵の方向", 					"クエスト中、敵の居る方向には画面上部に矢印が出ます。",														57),
		new Message("クエスト・スキップ", 					"星を3つでクリアしているステージのみ、戦闘のスキップが出来ます。\n<color=#008000ff>スキップを利用した際はモンスターに付与される経験値はフルーツに変換されます。</color>",	58),
	

		new Message("資源の館", 			"<color=#008000ff>ユーザーLv30</color>から参加可能な最大8体vs8体のモンスターバトルです。\n\n①フルーツかコインのどちらかの資源を選択\n②対戦相手を選択（※対戦相手の再検索も可能です。）\n③スタメン4体とサポーター最大4体を選択\n④戦闘開始\n\nサポーター枠の解放条件は以下となります。\nLv30_6体参加可能\nLv40_7体参加可能\nLv50_8体参加可能",			59),
		new Message("クエスト",						"各ステージのボスを倒すとステージクリアとなります。<color=#008000ff>時間切れ・全滅の場合は報酬がありません。</color>\nリザルトでの評価は<color=#008000ff>1ユニット離脱する毎に星が1個減ります。</color>",																	1000),
		new Message("闘技場",						"専用のライフを使用して他のユーザーに挑む事が出来ます。\nポイントを貯める事でデイリー・ウィークリーでの順位報酬を受け取る事が出来ます。\n報酬の闘技場ポイントを使用する事で様々なアイテムと交換する事が出来ます。",												1001),
		new Message("コインチャレンジ",			"開催曜日のみチャレンジ出来ます。\n制限時間内に<color=#008000ff>敵に与えたダメージに応じてフルーツが貰えます。</color><color=#008000ff>1日に3回までチャレンジ出来ます。</color>",																	1002),
		new Message("フルーツチャレンジ",		"開催曜日のみチャレンジ出来ます。\n制限時間内に<color=#008000ff>倒した敵の数に応じてコインが貰えます。</color><color=#008000ff>1日に3回までチャレンジ出来ます。</color>",																1003),
		new Message("サバイバル",					"毎日10ステージの高難易度クエストに挑めます。\n<color=#008000ff>\nモンスターの体力・スキルを1戦毎に引き継ぎます。</color>報酬のサバイバルポイントを使用する事で様々なアイテムと交換する事が出来ます。",				1004),
		new Message("ランク",						"ランクはバトル終了時に貰えるポイントを貯め、各ランク毎に決められたポイント数を超えると上位に上がる事が出来ます。\nランクが高いほどデイリー・ウィークリーで貰える報酬が多くなります。",	1005),
		new Message("資源の館", 			"<color=#008000ff>ユーザーLv30</color>から参加可能な最大8体vs8体のモンスターバトルです。\n\n①フルーツかコインのどちらかの資源を選択\n②対戦相手を選択（※対戦相手の再検索も可能です。）\n③スタメン4体とサポーター最大4体を選択\n④戦闘開始\n\nサポーター枠の解放条件は以下となります。\nLv30_6体参加可能\nLv40_7体参加可能\nLv50_8体参加可能",			1006),

	};

	/// <summary>
	/// Uses the same ids in the same order as Help_jp, so an index that is valid in one array is
	/// valid in the other. Most bodies here run as one paragraph and carry no color tags, so pages
	/// can lay out differently between languages. When adding a page, add it to both arrays,
	/// because Help hands back a whole array and an entry missing from one would be absent only in
	/// that language.
	/// </summary>
	public static readonly Message[] Help_en = new Message[] {
		new Message("SHOP", 	"We sell the items and various pieces in the monster coin or a diamond. Goods will be updated in a certain period of time by the SHOP.",			1),
		new Message("Building Fruit", 	"Is the facility to generate a monster fruit necessary to the development of the monster. It increases the feasible menu depending on the facility level.",					2),
		new Message("Building Healing space",	"Stress of the monster in that the construction will be restored automatically. The number of Izumi, recovery amount depending on the level will increase.",					3),
		new Message("Building Coin Dig", 	"This facility to mine the monster coin. By mining menu might monster of multiple bodies are required.",									4),
		new Message("Building Training", 	"Is the facility to carry out essential training to strengthen the monster. That monster will be bound by the facility to the training completion time and to run the training. By completing all the training menu necessary, the monster is possible to class up. There is also a free frame that can be carried out in any training menu in the training menu.",	5),
		new Message("Building Academy", 	"Is the facility to learn the ability to monster. The number of pieces will change required by ability. In addition it is also possible to remove the ability to have mastered once, but also use the Academy facilities when removing.",		6),
		new Message("Building Cave", 	"It dispatched the monster is a facility that can be searched and fruit and coins and pieces. It may require a certain level or more of the monster by the search menu.",	7),
		new Message("Building Blacksmith", 	"Quest is a facility that can be generated in the equipment a piece of the acquired equipment and the like. Capable of generating and raising the facility level equipment item will continue to increase. Desorption of the equipment can be changed from Equipment tag or belongings, of monsters detail screen.",8),
		new Message("Building Wood plants", 	"Is the facility to generate a construction resources necessary to level-up of each facility. That can be acquired resources will change depending on the level.",		9),
		new Message("Building Fising", 	"Monsters can fishing becomes more than Lv.25. You can get a variety of items over time.",					10),

		new Message("Home Shop", 			"Shop window will open and press the House button at the top right of the screen. Items and coins, fruit, you can buy a diamond. From belongings in the energy shop, you can buy the goods and use the currency to be obtained by the sale of pieces (Energy).",	11),
		new Message("Home Notice", 		"You it is possible to read the announcements from management.",													12),
		new Message("Home Present", 	"This is where remuneration is sent.",															13),
		new Message("Home Achievement", 	"Track record of Daily Weekly total is displayed. When each item going to clear it get rewards such as coins and fruit.",								14),
		new Message("Home Inventory", 		"Fragments and equipment etc., you can check all of the possession of the item. When you tap the icon you can view the details of each item.",							15),
		new Message("Home Monster", 		"You can see a list, details of the possession monster.",														16),
		new Message("Home Building", 		"You can purchase a facility to put in the home.",															17),
		new Message("Home Summon", 		"Consume summon tickets and diamond is a facility that allows the monster summons. Ticket items and weapons summon summons ticket, you can summon a piece of ability Monster. Gold summoned diamond you can summon a piece of monsters and monsters. ? The pickup summon diamond probability of summoning of pieces of display monsters and monsters for a limited time on the rise.",18),
		new Message("Home Arena", 		"You can play against other users.",																	19),
		new Message("Home Extra", 		"You can go to each dungeon of survival coin fruit.",																	20),
		new Message("Home Quest", 		"It displays the stage selection screen of Battle Quest.",																	21),
		new Message("Home user info", "When you tap the at the top left of the screen monster icon, user information is displayed.",											22),
		new Message("Building", 		"We will increase the upper limit construction and construction possible facilities in accordance with the level of the player.",									23),
		new Message("Inventory", 		"The belongings there is item ability, equipment-pieces. [Items] tickets and recovery agents, there is a wood and the like. [Ability] monster is the special effects be activated during the quest. [Equipment] is the armor and weapons to be equipped with the monster. [Pieces] will be able to exchange and collect a certain number of monsters, abilities and equipment goods.",					24),
		new Message("Decoration", 		"And so possible facilities and flower beds and tile buy a coin or a diamond. It is also possible to move or removed after installation.",													25),
		new Message("Obstacle", 		"It is possible to remove the obstacles to pay the cost. If the removal time is complete you can set up a facility in its place.",									26),
		new Message("user icon", 	"You can change to tap the personal screen monster icons.",																27),
		new Message("Fruit Challenge",		"Monster fruit is a large amount that can be acquired day dungeon. Acquisition fruit number will increase it by defeating a lot of enemies within the time limit.",		28),
		new Message("Coin Challenge", 		"Monster coin is the large amount that can be acquired day dungeon. Acquisition number of coins will increase in the amount of damage that was given to the enemy within the time limit.",						29),
		new Message("Survival", 		"Once a day it is possible to carry out the participation can be a maximum of 10 races. Only the level more than 20 monsters can participate. Done in the form of take over all the damage and elevated skill gauge that received at the time of the battle. You can survival PT to win depending on the degree of progress. Survival PT is interchangeable with the pieces and various pieces of limited monster in survival SHOP.",			30),

		new Message("Monster Rarity", 				"Use the pieces and coins of each monster do the evolution. Status will also rise when the rarity of the monster rises. (If the pieces are missing not be pressed evolution button)",						31),
		new Message("Monster Class", 				"That in the class up to complete all of the training of each class will be available. Class of each monster is referred to as + ○○ in icons and detail screen.",																32),
		new Message("Monster State", 				"Growth: is the value to increase each status at the time of level up. Numeric value will rise and increase the rarity of the monster.\n\nSTR: action higher the number, the higher the HP and physical system status.\nINT: action on the status of the magic-based higher the number.\nAGI: action higher the number, the higher the critical and physical system status.\n\nHP: is the life force of the monster. It will decrease the attack.\nATK: physical attack power\nMagic ATK: magic attack power\nDEF: Physical Defense Power\nMagic DEF: magic defense power\nCritical: numerical value is the probability of damage is greater to give than normal attack the higher it rises.\nHit: numerical value is the probability of damage to the enemy the higher you rise.\nAvoid: numerical value will increase the probability to avoid damage from the enemy higher.\nVitality: the number, the less susceptible to the effect of the higher state abnormal.\nDEF through: numerical value given the damage that exceeds the defense power of the enemy higher.\nBack ATK: the number, the larger the amount of damage given by the higher back attack.\nHP Steal: numeric value you can absorb the higher the many life.\n",		33),
		new Message("Monster Equipment", 				"It it can be equipped with one to monster the equipment produced in the blacksmith workshop.",	34),
		new Message("Monster Training", 				"You can select the training fields to strengthen each status. By going trained, monsters will class up.",						35),
		new Message("Monster skill", 				"You can learn and continue to raise the monster class. You get the attack power and additional effects that to level up using a coin.",							36),
		new Message("Monster Ability", 				"Grant and of the sub-elements in that go up the monster class, effects such as damage reduction will be granted.",											37),
		new Message("Monster Growth", 				"Consuming the fruit you can raise the level of monsters.",															38),
		new Message("Monster Stress", 				"Monster that was carried out the menu in the facilities will accumulate stress depending on the menu. When it comes to a certain value or more will no longer be able to select the menu.",		39),
		new Message("Monster element", 			"Elements of the chemistry\nFire→Wind→Ground→Water→Fire\nForest→Metal→Thunder→Forest\nLight←→Dark",													40),
		new Message("Monster type", 				"Each physical and magic in there is a tank attacker support healer is on the type of monster. [Tank] will be the wall role to protect the army. [Attacker] is the type to carry out aggressive attack. [Supporters] is the type which is mainly the support of other monsters. [Healer] is the type that has a role in the recovery and support.",					41),
		new Message("Monster Pposition", 				"To the position of the monster there is a Front line Middle line Back line.",															42),
		new Message("Monster main and sub-element", 			"The main element does not change in the monster-specific elements. It is a sub-element varies depending on the ability to learn. Since further weakness element by learning the Secondary elements would be born, let's combination well the elements and Vice elements of the monster. Also duplicate learning of the same ability is also available.",				43),
		new Message("Quest", 				"Combat is automatic. When the accumulated skill gauge, you can activate the tap skills by tapping the glowing icon. Auto mode is automatic induction tap skills of monsters.",			44),
		new Message("Quest Rating", 				"Star rating in the result, the friendly monsters will continue to decrease one a star in every integrally withdrawal.",				45),
		new Message("Quest Time limit", 				"During the quest, it will be the timer remaining time to be displayed at the top. Quest is completed when the time expires, experience value and items will not be obtained.",46),
		new Message("Quest State abnormal", 				"Abnormal state to receive a certain period of time damage, there are those that have the effect of such status is raised.",				47),
		new Message("Quest Stage Type", 				"In quest of the stage there is a normal mode and hard mode.",												48),
		new Message("Quest Stage", 				"Quest of the chapter is the normal mode 15 stage, hard mode is 5 stage.",					49),
		new Message("Quest Boss", 					"During the quest, you will quest clear and defeat the boss to appear in the stage. The emerging boss you can see the marker of the skull overhead.",		50),
		new Message("Quest Target", 					"During the quest, aiming to tap the place you want to move the monster (target marker) is displayed, and then move in the automatic monster up there.",		51),
		new Message("Quest Operation selection", 					"During the quest, when you tap the Change button of the monster icon next to, to switch the operation monsters.",										52),
		new Message("Quest Skill", 					"During the quest, you light the monster icon and skill gauge is accumulated. When you tap the icon to activate the skill.",										53),
		new Message("Quest Skills cut", 			"When the enemy has been using the skills, and to trigger the skills of friendly monster enemy of skill will be canceled before the attack is paid out. Similarly, when the enemy when the army monster has used the skills to activate the skills, skills of the friendly monsters will be canceled.",				54),
		new Message("Quest Auto", 	"During the quest, when the auto button to ON monster is us doing the move-attack in the direction in which there enemy automatically.",							55),
		new Message("Quest damage", 				"Red letters that are displayed in the quest damage, light blue of the character is the number of recovery.",												56),
		new Message("Quest Enemy", 					"During the quest, in the direction're the enemy it will be the arrow at the top of the screen.",												57),
		new Message("Quest Skip", 					"Only stage that is clear star in three, you can skip the battle. Experience value when using the skip is to be applied to the monster will be converted to fruit.",	58),
	

		new Message("Treasure Battle", 		"It is a monster battle of maximum 8vs8 possible participation from the user level 30.\n\n1. Select a fruit or coins\n2. Select the rival\n3. Select the monster of the starting line-up 4 and supporters 4\n4. combat start",	59),
		new Message("Quest", 					"And defeat the boss of each stage will be the stage clear. There is no reward in the case of time-out-annihilation. Evaluation of result is star is decremented one every time one unit withdrawal.",			1000),
		new Message("Arena", 					"Using a dedicated life you can challenge to other users. You can receive the rank reward at the Daily Weekly in that earn points. By using the arena point of reward can be exchanged for various items.",										1001),
		new Message("Fruit Challenge",			"Only held the day of the week you can challenge. Fruit you get, depending on the damage dealt to the enemy within the time limit. You can challenge up to three times a day.",										1002),
		new Message("Coin Challenge",				"Only held the day of the week you can challenge. Coin will get depending on the number of enemies defeated within the time limit. You can challenge up to three times a day.",						1003),
		new Message("Survival", 					"It overlooks the high degree of difficulty quest of 10 stage every day. It takes over the physical strength and skills of the monster in every race. By using the survival point of reward you can be replaced with a variety of items.",				1004),
		new Message("Rank", 						"Rank accumulate points that Nowak at the time of the battle finished, it is possible to go up to a higher and more than the number of points which is determined for each rank. Reward Nowak rank at higher Daily Weekly will be many.",	1005),
		new Message("Treasure Battle", 		"It is a monster battle of maximum 8vs8 possible participation from the user level 30.\n\n1. Select a fruit or coins\n2. Select the rival\n3. Select the monster of the starting line-up 4 and supporters 4\n4. combat start",	1006),

	};

	/// <summary>
	/// Holds three prices, while the other JEWEL_PER_ tables hold five, so code that reads these
	/// tables by index must respect each table's own length.
	/// </summary>
	public static readonly int[] JEWEL_PER_RESET_QUEST = new int[] { 100,  150,  200,  };
	/// <summary>
	/// JEWEL_PER_ADD_LIFE and JEWEL_PER_ADD_PVP_LIFE hold equal values but are separate arrays, so
	/// editing one leaves the other unchanged.
	/// </summary>
	public static readonly int[] JEWEL_PER_ADD_LIFE    = new int[] { 50,   100,  150,  200,  250,   };
	public static readonly int[] JEWEL_PER_ADD_PVP_LIFE       = new int[] { 50,   100,  150,  200,  250,   };

	/// <summary>
	/// HOR_LIFE_MAX is 3 while HOR_LIFE_BUY_MAX is 5, which matches the five prices in
	/// JEWEL_PER_ADD_HOR_LIFE. The const values are compiled into callers.
	/// </summary>
	public const int HOR_LIFE_MAX         = 3;
	public const int HOR_LIFE_BUY_MAX     = 5;
	/// <summary>
	/// HOR_SKILL_STARTER equals PVP_SKILL_START at 20, and HOR_SKILL_SUPPORTER is higher at 35.
	/// Each is a separate constant, so changing one leaves the others as they are.
	/// </summary>
	public const int HOR_SKILL_STARTER    = 20;
	public const int HOR_SKILL_SUPPORTER  = 35;

	/// <summary>
	/// The five deck ids run 1 to 5 and must stay distinct, or two decks would share an id. They
	/// are static readonly rather than const, so C# does not allow them as case labels in a switch;
	/// compare them with if or ==.
	/// </summary>
	public static readonly int QUEST_DECK       = 1;
	public static readonly int PVP_DECK         = 2;
	public static readonly int SURVIVAL_DECK    = 3;
	public static readonly int HOR_START_DECK   = 4;
	public static readonly int HOR_SUPPORT_DECK = 5;


	/// <summary>
	/// These three values are read at run time, so changing them takes effect without rebuilding
	/// callers, unlike the const members.
	/// </summary>
	public static readonly int EXTRA_FOOD_BASE  = 100;
	public static readonly int EXTRA_FOOD_COUNT = 8;
	public static readonly int EXTRA_FOOD_ADD   = 100;

	/// <summary>
	/// Same five values as the other JEWEL_PER_ADD tables but a separate array, so its prices can
	/// be tuned on their own.
	/// </summary>
	public static readonly int[] JEWEL_PER_ADD_ROB = new int[] { 50,   100,  150,  200,  250,   };

	/// <summary>
	/// Returns null when no sprite is stored at the built path, because Unity's Resources.Load
	/// returns null rather than throwing. Callers that assign the result to an Image should allow
	/// for that.
	/// </summary>
	public static Sprite GetRankSprite(int rank)
	{
		// offset counts how far below PVP_RANK_MAX the rank lies: rank 10 gives 0 and rank 1 gives
		// 9.
		int offset = PVP_RANK_MAX - rank;

		// Splits offset into a group of three and a position inside it, both starting at 1. For
		// example, rank 10 gives offset 0 and "rank_1_1", rank 8 gives offset 2 and "rank_1_3",
		// rank 7 gives offset 3 and "rank_2_1", and rank 1 gives offset 9 and "rank_4_1".
		int add1 = offset / 3 + 1;
		// A rank above PVP_RANK_MAX makes offset negative. C# integer division truncates toward
		// zero and % keeps the sign of the dividend, so rank 11 gives offset -1, add1 1 and add2
		// 0, which builds "rank_1_0".
		int add2 = offset % 3 + 1;

		// Resources.Load takes a path relative to a Resources folder, with no file extension. The
		// type argument Sprite makes it return only a sprite stored at that path.
		return Resources.Load<Sprite>("AssetBundle/Common/Image/UI/rank_" + add1 + "_" + add2);
	}
	/// <summary>
	/// Three levels in ascending order, 3, 7 and 11. Code that walks this array to count open slots
	/// depends on that order, so keep it ascending when editing.
	/// </summary>
	public static readonly int[] RELEASE_ABILITY_SLOT_LEVEL = new int[] { 3,  7,  11 };
	/// <summary>
	/// A single static readonly int, read at run time.
	/// </summary>
	public static readonly int SHARD_PRICE_PER_RARITY  = 50;
	
	/// <summary>
	/// Not readonly and not const, so any code can reassign this price while the game runs, and
	/// every later reader sees the new value.
	/// </summary>
	public static int JEWEL_PER_CONTINUE_SURVIVAL = 150;

	/// <summary>
	/// The three values are 1000, 1000 and 10000, so the maximum is ten times both the base and the
	/// step.
	/// </summary>
	public static readonly int HOR_SEARCH_PRICE_BASE = 1000;
	public static readonly int HOR_SEARCH_PRICE_ADD  = 1000;
	public static readonly int HOR_SEARCH_PRICE_MAX  = 10000;
	/// <summary>
	/// Holds the same five values as JEWEL_PER_ADD_PVP_LIFE but is its own array, sized to match
	/// HOR_LIFE_BUY_MAX.
	/// </summary>
	public static readonly int[] JEWEL_PER_ADD_HOR_LIFE       = new int[] { 50,   100,  150,  200,  250,   };


	/// <summary>
	/// Each read returns one of the two shared arrays itself, not a copy, so a caller that writes
	/// into the result changes the help text for every other reader.
	/// </summary>
	public static Message[] Help
	{
		// Only Language.English selects Help_en; every other value of CityDataManager.Language
		// falls through to Help_jp. Because the language is checked on each read, a language
		// switch takes effect at the next access without rebuilding anything.
		get { return CityDataManager.Language == Language.English ? Help_en : Help_jp; }
	}

	/// <summary>
	/// Builds the path only and loads nothing; the caller passes it to a loader. For example, item
	/// 12 gives "AssetBundle/Common/Image/Icon/ItemIcon/item_12" and item -5 gives "item_-5".
	/// </summary>
	public static string GetItemIcon(int itemId)
	{
		// The int is turned into decimal text by string concatenation, with no padding, so item 7
		// ends in "item_7" and not "item_07".
		return "AssetBundle/Common/Image/Icon/ItemIcon/item_" + itemId;
	}


	/// <summary>
	/// Wraps text in a Unity rich-text color tag. The wrapped text shows in that color only in
	/// components with rich text enabled; elsewhere the tags appear as literal characters.
	/// </summary>
	public static string TEXT_RED(string _text)
	{
		// A null _text is joined as an empty string, so the result is just the opening and closing
		// tags. Text that already contains color tags ends up nested inside this one.
		return "<color=#ff88aaff>" + _text + "</color>";
	}

	
}
