using System.Collections.Generic;
using UnityEngine;
using RalvoNo;

public class BattleCardDetailComponent : AbstractComponentFromPrefab<BattleCardDetailComponentData>
{
    private const string CLASS_SPRITE_ID = "Class_";
    private const string ELEMENT_FRAME_SPRITE_ID = "Frame_";
    private const string ELEMENT_SPRITE_ID = "Element_";
    private RarityStarComponent _rarity;
    private LabelComponent _labelName;
    private LabelComponent _labelClass;
    private LabelComponent _labelSpecialMoveName;
    private LabelComponent _labelSpecialMoveInfo;
    private LabelComponent _labelSpecialMoveLevel;
    private StatComponent _attackStatComponent;
    private StatComponent _hpStatComponent;
    private LabelComponent _labelLevel;
    private string _element;
    private tk2dSprite _elementIconSpecialMove;
    private tk2dSprite _classIcon;
    private tk2dSlicedSprite _elementFrame;
    private Color _attackColor = Color.white;

    public override string PrefabPath
    {
        get { return "Prefabs/Components/BattleCardDetailComponent"; }
    }

    public override void ApplyProperties()
    {
        _rarity.Rarity = Data.Rarity;
        _rarity.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        _labelName.Text = Data.CardName;
        _labelClass.Text = Data.Class.ToUpper();
        _labelSpecialMoveName.Text = Data.SpecialMoveName.ToUpper();
        _labelSpecialMoveInfo.Text = Data.SpecialMoveInfo;

        _labelLevel.Text = ModelLocator.instance.localizationManager.GetText("CardAttribute", "LV") + " " + Data.Level;

        _attackStatComponent.SetStatComponent(CardStat.Attack, Data.AttackNumber, Data.MaxAttackNumber);
        // The colour is set by SetUserCard; with default data it stays white.
        _attackStatComponent.ChangeStatColor(_attackColor);
        _attackStatComponent.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

        _hpStatComponent.SetStatComponent(CardStat.HP, Data.HPNumber, Data.MaxHPNumber);
        _hpStatComponent.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
        _element = Data.Element;
        // Sprite names depend on case: the element icon lower-cases the element while the frame
        // uses it as given, so both names must exist in that form in the collection.
        _elementIconSpecialMove.SetSprite(ELEMENT_SPRITE_ID + _element.ToLower());
        _elementFrame.SetSprite(ELEMENT_FRAME_SPRITE_ID + _element);
        _classIcon.SetSprite(CLASS_SPRITE_ID + Data.Class);
    }

    /// <summary>
    /// Função que verifica e seta os dados do personagem na tela que aparece quando se escolhe o personagem 
    /// a ser utilizado na luta.
    /// </summary>
    /// <param name="characterState"></param>
    public void SetUserCard(CharacterState characterState)
    {
        Data.CardId = characterState.userCard.Card.Id;
        Data.CardName = characterState.userCard.Card.Name;
        Data.Rarity = characterState.userCard.Card.Rarity.GetStarsCount();
        Data.Element = characterState.userCard.Card.Element;
        Data.Class = characterState.userCard.Card.CardClass;
        Data.AttackNumber = characterState.attack;
        // Attack above the card's base shows yellow, below it shows blue, equal shows white.
        _attackColor = GetColor(characterState.attack, characterState.userCard.Attack);
        Data.MaxAttackNumber = characterState.userCard.Card.MaxAttack;
        Data.HPNumber = characterState.userCard.HitPoints;
        Data.MaxHPNumber = characterState.userCard.Card.MaxHP;

        string moveName = characterState.userCard.Card.SpecialMove.Name;
        string moveInfo = characterState.userCard.Card.SpecialMove.Description;
        // The values read above are always replaced by the out parameters; only this call decides
        // the name and text.
        UpdateSpecialMoveInfo(characterState.userCard, out moveName, out moveInfo);

        Data.SpecialMoveName = moveName;
        Data.SpecialMoveInfo = moveInfo;
        Data.Level = characterState.userCard.Level;
        ApplyProperties();
    }

    /// <summary>
    /// Ação executada ao alterar o componente no Editor de Cenas.
    /// </summary>
    public override void ShowInEditor()
    {

    }

    /// <summary>
    /// Salva as referências dos objetos instanciados pela classe para uso durante a execução do jogo.
    /// </summary>
    public override void SaveObjectsReferences()
    {
        _rarity = Find<RarityStarComponent>("Rarity");
        _labelName = Find<LabelComponent>("LabelName");
        _labelClass = Find<LabelComponent>("LabelClass");
        _labelSpecialMoveName = Find<LabelComponent>("LabelSpecialMoveName");
        _labelSpecialMoveInfo = Find<LabelComponent>("LabelSpecialMoveInfo");
        _attackStatComponent = Find<StatComponent>("AttackStatComponent");
        _hpStatComponent = Find<StatComponent>("HPStatComponent");
        _labelLevel = Find<LabelComponent>("LabelLevel");
        _elementIconSpecialMove = Find<tk2dSprite>("ElementIconSpecialMove");
        _classIcon = Find<tk2dSprite>("ClassIcon");
        _elementFrame = Find<tk2dSlicedSprite>("ElementFrame");
    }

    private Color GetColor(int characterStateNum, int userCardNum)
    {
        if (characterStateNum > userCardNum)
        {
            return new Color32(255, 227, 0, 255);
        }
        else if (characterStateNum < userCardNum)
        {
            return new Color32(0, 200, 255, 255);
        }
        else return Color.white;
    }


    /// <summary>
    /// Atualiza as informacoes de nome e descricao do SpetialMove de acordo com suas targetDatas - que ficam armazenadas
    /// em UserCard pelo método FillFromProto - e o motivo de buscarmos desta forma é porque as fórmulas estão no bunddle e 
    /// temos que trocar os parametros da mesma com os valores que vem do banco de dados
    /// </summary>
    /// <param name="card">UserCard preenchido pelo método FillFromProto - Boss, ChallengeTournament, BattlePacket, UserManager</param>
    /// <param name="moveName">moveName da UI que recebera as informacoes da criaçã do SpetialMove</param>
    /// <param name="moveInfo">moveInfo da UI que recebera as informacoes da criaçã do SpetialMove</param>
    public static void UpdateSpecialMoveInfo(UserCard card, out string moveName, out string moveInfo)
    {
        SpecialMove spec = card.Card.SpecialMove;
        List<SpecialMoveTarget> tds = card.TargetDatas;
        const int targetsPerCalc = 3;
        const int valuesPerTarget = 2;
        object nullObj = "{null}";
        // The description is a format string with slots {0}..{5}: per target, the absolute formula
        // then the duration in rounds. For two targets, slots 4 and 5 show "{null}".
        object[] args = new object[targetsPerCalc * valuesPerTarget];
        for (int i = 0; i < targetsPerCalc; i++)
        {
            bool isNull = i >= tds.Count;
            // Missing targets fill in a placeholder text so that string.Format still finds all six
            // arguments.
            args[i * valuesPerTarget] = isNull ? nullObj : Mathf.Abs(tds[i].formula);
            args[i * valuesPerTarget + 1] = isNull ? nullObj : tds[i].durationInRounds;
        }
        moveName = spec.Name;
        // A description with a slot above {5}, or with malformed braces, makes string.Format
        // throw.
        moveInfo = string.Format(spec.Description, args);
    }
}
