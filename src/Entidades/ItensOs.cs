using System.Collections.Generic;

namespace IntegracaoSync.Entidades
{
    class ItensOs
    {
        //CAMPOS ENTIDADE

        public string OrdemServico { get; set; }
        public string Item { get; set; }
        public string DescricaoItem { get; set; }
        public string Quantidade { get; set; }

        //PROPRIEDADE - NUMERO DE LINHAS

        public int Count { get { return List.Count; } }

        //DICIONARIO

        private Dictionary<string, List<ItensOs>> Dictionary = new Dictionary<string, List<ItensOs>>();

        private List<ItensOs> List = new List<ItensOs>();

        //CONSTRUCTOR

        public ItensOs(string OrdemServico, string Item, string Descricao, string Quantidade)
        {
            this.OrdemServico = OrdemServico;
            this.Item = Item;
            this.DescricaoItem = Descricao;
            this.Quantidade = Quantidade;
        }

        public ItensOs()
        {

        }

        //METODOS PARA ADICIONAR ITEM

        public void AddItens()
        {
            List.Add(new ItensOs(this.OrdemServico, this.Item, this.DescricaoItem, this.Quantidade));
        }

        public void AddDictionary()
        {
            // Copying the list keeps the stored entry intact when ClearList empties the working
            // list. Adding an order number already present throws ArgumentException.
            var TemporaryList = new List<ItensOs>(this.List);

            Dictionary.Add(this.OrdemServico, TemporaryList);
        }

        //LIMPA A LISTA PARA UMA NOVA INSERÇÃO

        public void ClearList()
        {
            List.Clear();
        }

        //METODOS BUSCAR ALGUM

        public bool GetByKey(long OrdemServico)
        {
            this.OrdemServico = OrdemServico.ToString();

            if (Dictionary.ContainsKey(OrdemServico.ToString()))
            {
                // The stored list itself becomes the working list, so AddItens or ClearList after
                // a lookup change the stored entry.
                List = Dictionary[OrdemServico.ToString()];

                if (List.Count > 0)
                {
                    SetCurrentLine(0);
                }
                else
                {
                    Item = "";
                    DescricaoItem = "";
                    Quantidade = "";
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        //METODOS REMOVER
        public void Remove()
        {
            // Removes the order currently in OrdemServico, which GetByKey sets even when the key
            // is missing.
            Dictionary.Remove(OrdemServico);
        }

        //SETA A LINHA ATUAL PARA O SCREEN SE EXISTIR ELA 

        public void SetCurrentLine(int LineNum)
        {
            this.OrdemServico = List[LineNum].OrdemServico;
            this.Item = List[LineNum].Item;
            this.DescricaoItem = List[LineNum].DescricaoItem;
            this.Quantidade = List[LineNum].Quantidade;
        }
    }
}
