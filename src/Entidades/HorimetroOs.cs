/*
 * Groups rows of OrdemServico, Maquina, Horimetro and DataColeta by OrdemServico, with one
 * instance acting as both a cursor and a store. Callers set the four properties and call
 * AddHorimetros for each row to buffer a copy. They then call AddDictionary to file the buffer
 * under OrdemServico, and ClearList before starting the next group. GetByKey selects a group, and
 * SetCurrentLine moves through its rows.
 */
using System.Collections.Generic;

namespace IntegracaoSync.Entidades
{
    class HorimetroOs
    {
        public string OrdemServico { get; set; }
        public string Maquina { get; set; }
        public string Horimetro { get; set; }
        public string DataColeta { get; set; }
        public int Count { get { return List.Count; } }
        public Dictionary<string, List<HorimetroOs>> Dictionary { get; set; }
        private List<HorimetroOs> List = new List<HorimetroOs>();


        /// <summary>
        /// Instances built with this constructor only hold one buffered row and have no Dictionary,
        /// so AddDictionary, GetByKey and Remove fail on them.
        /// </summary>
        public HorimetroOs(string OrdemServico, string Maquina, string Horimetro, string DataColeta)
        {
            this.OrdemServico = OrdemServico;
            this.Maquina = Maquina;
            this.Horimetro = Horimetro;
            this.DataColeta = DataColeta;
        }
        public HorimetroOs()
        {
            this.Dictionary = new Dictionary<string, List<HorimetroOs>>();
        }
        public void AddHorimetros()
        {
            List.Add(new HorimetroOs(OrdemServico, Maquina, Horimetro, DataColeta));
        }
        public void AddDictionary()
        {
            // The buffer is copied, so a later ClearList leaves the stored group intact.
            // Dictionary.Add throws if OrdemServico is already a key.
            List<HorimetroOs> newList = new List<HorimetroOs>(List);
            Dictionary.Add(OrdemServico, newList);
        }
        public void ClearList()
        {
            List.Clear();
        }
        public bool GetByKey(long OrdemServico)
        {
            this.OrdemServico = OrdemServico.ToString();
            List = new List<HorimetroOs>();
            if (Dictionary.ContainsKey(OrdemServico.ToString()))
            {
                // List now is the stored list itself, so calling AddHorimetros or ClearList after
                // this changes the dictionary entry. On a miss, List is empty and Maquina,
                // Horimetro and DataColeta keep their old values. For example, GetByKey(1234)
                // looks up the key "1234".
                List = Dictionary[OrdemServico.ToString()];
                if (List.Count > 0)
                    SetCurrentLine(0);
                else
                {
                    Maquina = "";
                    Horimetro = "";
                    DataColeta = "";
                }
                return true;
            }
            return false;
        }
        public void Remove()
        {
            Dictionary.Remove(OrdemServico);
        }
        public void SetCurrentLine(int LineNum)
        {
            OrdemServico = List[LineNum].OrdemServico;
            Maquina = List[LineNum].Maquina;
            Horimetro = List[LineNum].Horimetro;
            DataColeta = List[LineNum].DataColeta;
        }
    }
}
